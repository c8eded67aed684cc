/*
 * Base type whose Lang property resolves IResources from the FreshIOC container on each read.
 */
using ELNORO.RalnoRo.Interfaces;
using System.ComponentModel;
using FreshMvvm;

namespace ELNORO.RalnoRo.Models {
    public class BaseModel : INotifyPropertyChanged {
        public event PropertyChangedEventHandler PropertyChanged;

        public IResources Lang => FreshIOC.Container.Resolve<IResources>();
    }
}
