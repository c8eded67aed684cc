// Stands in for the FreshMvvm library: the base of the app's page models.
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace FreshMvvm
{
    public class FreshBasePageModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The page bound to this model.</summary>
        public Page CurrentPage { get; private set; }

        /// <summary>The model that pushed this one; it gets the data this one pops with.</summary>
        public FreshBasePageModel PreviousPageModel { get; internal set; }

        public IPageModelCoreMethods CoreMethods { get; private set; }

        /// <summary>Called with the data the model is pushed with, before the page is bound.</summary>
        public virtual void Init(object initData)
        {
        }

        /// <summary>Called with the data the next model popped with.</summary>
        public virtual void ReverseInit(object returnedData)
        {
        }

        protected virtual void ViewIsAppearing(object sender, EventArgs e)
        {
        }

        protected virtual void ViewIsDisappearing(object sender, EventArgs e)
        {
        }

        internal void WireEvents(Page page)
        {
            CurrentPage = page;
            CoreMethods = new PageModelCoreMethods(page, this);
            page.Appearing += ViewIsAppearing;
            page.Disappearing += ViewIsDisappearing;
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
