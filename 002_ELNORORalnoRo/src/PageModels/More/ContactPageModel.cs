/*
 * View model for a contact form. It collects a request text, name, email and optional phone, then
 * posts a support request with app, device, OS and carrier details through the repository. Init
 * fills the localized labels and, when a premium login with a user is present, prefills the
 * contact fields from that user. The setters of the three required fields re-query the send
 * command, so the button is enabled only while all three are non-empty, and the command itself
 * checks again before sending. After a successful send, the request text is cleared and the
 * contact fields are reset to the user's data or to blanks.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using ELNORO.RalnoRo.AppServices;
using ELNORO.RalnoRo.Interfaces;
using ELNORO.RalnoRo.Models;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ELNORO.RalnoRo.PageModels.More
{
    public class ContactPageModel : BasePageModel
    {
        /// <summary>
        /// The request text, one of the three required fields.
        /// </summary>
        private string _errorInput;
        public string ErrorInput { set
            {
                if (string.Equals(_errorInput, value, StringComparison.Ordinal))
                {
                    return;
                }

                _errorInput = value;
                // Notifying SendTabbed and then calling ChangeCanExecute makes the bound button
                // re-query CanExecute after each edit.
                RaisePropertyChanged(nameof(SendTabbed));
                RaisePropertyChanged(nameof(ErrorInput));
                CanExecute();
                ((Command)SendTabbed).ChangeCanExecute();
            }
            get => _errorInput; }

        private string _name;
        public string Name { set
            {
                if (string.Equals(_name, value, StringComparison.Ordinal))
                {
                    return;
                }

                _name = value;
                // Same enable-state refresh as ErrorInput, because the name is required.
                RaisePropertyChanged(nameof(SendTabbed));
                RaisePropertyChanged(nameof(Name));
                CanExecute();
                ((Command)SendTabbed).ChangeCanExecute();
            }
            get => _name; }

        private string _email;
        public string Email { set
            {
                if (string.Equals(_email, value, StringComparison.Ordinal))
                {
                    return;
                }

                _email = value;
                // Email is required but only checked for presence; its format is never validated
                // here.
                RaisePropertyChanged(nameof(SendTabbed));
                RaisePropertyChanged(nameof(Email));
                CanExecute();
                ((Command)SendTabbed).ChangeCanExecute();
            }
            get => _email; }

        private string _contactFormGroupHeaderText;
        public string ContactFormGroupHeaderText { set
            {
                if (string.Equals(_contactFormGroupHeaderText, value, StringComparison.Ordinal))
                {
                    return;
                }

                _contactFormGroupHeaderText = value;
                RaisePropertyChanged(nameof(ContactFormGroupHeaderText));
            }
            get => _contactFormGroupHeaderText; }

        private string _errorDescriptionHeaderText;
        public string ErrorDescriptionHeaderText { set
            {
                if (string.Equals(_errorDescriptionHeaderText, value, StringComparison.Ordinal))
                {
                    return;
                }

                _errorDescriptionHeaderText = value;
                RaisePropertyChanged(nameof(ErrorDescriptionHeaderText));
            }
            get => _errorDescriptionHeaderText; }

        private string _errorDescriptionText;
        public string ErrorDescriptionText { set
            {
                if (string.Equals(_errorDescriptionText, value, StringComparison.Ordinal))
                {
                    return;
                }

                _errorDescriptionText = value;
                RaisePropertyChanged(nameof(ErrorDescriptionText));
            }
            get => _errorDescriptionText; }

        private string _introText;
        public string IntroText { set
            {
                if (string.Equals(_introText, value, StringComparison.Ordinal))
                {
                    return;
                }

                _introText = value;
                RaisePropertyChanged(nameof(IntroText));
            }
            get => _introText; }

        private string _phone;
        /// <summary>
        /// Optional field, so a change here does not refresh the send command.
        /// </summary>
        public string Phone { set
            {
                if (string.Equals(_phone, value, StringComparison.Ordinal))
                {
                    return;
                }

                _phone = value;
                RaisePropertyChanged(nameof(Phone));
            }
            get => _phone; }

        private string _contactDescriptionText;
        public string ContactDescriptionText { set
            {
                if (string.Equals(_contactDescriptionText, value, StringComparison.Ordinal))
                {
                    return;
                }

                _contactDescriptionText = value;
                RaisePropertyChanged(nameof(ContactDescriptionText));
            }
            get => _contactDescriptionText; }

        private string _sendButtonText;
        public string SendButtonText {
            set
            {
                if (string.Equals(_sendButtonText, value, StringComparison.Ordinal))
                {
                    return;
                }

                _sendButtonText = value;
                RaisePropertyChanged(nameof(SendButtonText));
            }
            get => _sendButtonText; }

        private bool _isSending;
        /// <summary>
        /// Bound progress flag, set together with IsBusy for the duration of the post.
        /// </summary>
        public bool IsSending
        {
            set
            {
                if (_isSending == value) return;
                _isSending = value;
                RaisePropertyChanged(nameof(IsSending));
            }
            get => _isSending;
        }

        ICommand _sendTabbed;
        /// <summary>
        /// CanExecute uses IsNullOrEmpty, so a whitespace-only value such as "  " enables the
        /// button. These IsNullOrWhiteSpace checks catch that case and show a message instead. Only
        /// the first missing field, in the order request, name, email, is reported.
        /// </summary>
        public ICommand SendTabbed => _sendTabbed ?? (_sendTabbed = new Command(async () =>
        {
            if (string.IsNullOrWhiteSpace(ErrorInput))
            {
                ShowSimplePopUp(Lang.GetString("Bitte geben Sie Ihr Anliegen an."), Lang.GetString("Okay"), Lang.GetString("Fehler"), null);
                return;
            }
            else if (string.IsNullOrWhiteSpace(Name))
            {
                ShowSimplePopUp(Lang.GetString("Bitte geben Sie Ihren Namen an"), Lang.GetString("Okay"), Lang.GetString("Fehler"), null);
                return;
            }
            else if (string.IsNullOrWhiteSpace(Email))
            {
                ShowSimplePopUp(Lang.GetString("Bitte geben Sie Ihre E-Mail Adresse an"), Lang.GetString("Okay"), Lang.GetString("Fehler"), null);
                return;
            }

            // Both flags are set before the await so the view shows progress, and both are reset
            // after the post whatever its result.
            IsSending = true;
            IsBusy = true;

            bool result = await SendSupportMail();

            IsBusy = false;
            IsSending = false;

            if (result)
            {
                // Going through the setter disables the button again, because CanExecute fails on
                // an empty request.
                ErrorInput = "";

                // For a logged-in user the fields are refilled, so the next request needs no
                // retyping. For example, FirstName "X" and LastName "Y" give the name "X Y".
                if (Settings.WelvaZo && Settings.User != null)
                {
                    Name = Settings.User.FirstName + " " + Settings.User.LastName;
                    Email = Settings.User.Email;
                    Phone = Settings.User.Phone;
                }
                else
                {
                    Name = "";
                    Email = "";
                    Phone = "";
                }

                ShowSimplePopUp(Lang.GetString("Ihr Anliegen ist eingegangen und wird schnellstmöglich bearbeitet."), Lang.GetString("Okay"), Lang.GetString("Anfrage"), null);
            }
            else
            {
                // On failure the entered values are kept, so the user can retry.
                ShowSimplePopUp(Lang.GetString("Fehler beim Absenden der Anfrage. Bitte versuchen Sie es später noch einmal."), Lang.GetString("Okay"), Lang.GetString("Anfrage"), null);
            }

        }, CanExecute));

        /// <summary>
        /// Only the title is set here. The remaining labels and the prefill happen in Init.
        /// </summary>
        public ContactPageModel(ISettings settings, IBoilerPlate boilerPlate, IRepository repository, IResources lang) : base(settings, boilerPlate, repository, lang)
        {
            Title = lang.GetString("Kontakt");
        }

        /// <summary>
        /// Predicate for SendTabbed; empty or null in any of the three required fields disables
        /// sending.
        /// </summary>
        bool CanExecute()
        {
            return !string.IsNullOrEmpty(ErrorInput) && !string.IsNullOrEmpty(Name) && !string.IsNullOrEmpty(Email);
        }

        /// <summary>
        /// Resets the progress flags in case an earlier send left them set, then loads the label
        /// texts.
        /// </summary>
        public override void Init(object initData)
        {
            IsBusy = false;
            IsSending = false;

            IntroText = Lang.GetString("ContactIntroText");
            ContactFormGroupHeaderText = Lang.GetString("Kontaktformular");
            ErrorDescriptionHeaderText = Lang.GetString("Ihr Anliegen");
            ErrorDescriptionText = Lang.GetString("ErrorDescriptionText");
            SendButtonText = Lang.GetString("Abschicken");
            ContactDescriptionText = Lang.GetString("ContactDescriptionText");

            // Prefill happens only when the premium flag and a user are both present. Otherwise
            // the fields keep whatever values they already hold.
            if(Settings.WelvaZo && Settings.User != null)
            {
                Name = Settings.User.FirstName + " " + Settings.User.LastName;
                Email = Settings.User.Email;
                Phone = Settings.User.Phone;
            }
        }

        /// <summary>
        /// Gathers diagnostic context alongside the form values. The carrier name comes from the
        /// platform's IDeviceInfo dependency service, and model, type, platform and OS version come
        /// from Xamarin.Essentials.
        /// </summary>
        private async Task<bool> SendSupportMail()
        {
            string appName = "Agrar Wetter";
            string appVersion = VersionTracking.CurrentVersion;
            string carrierName = DependencyService.Get<AppServices.IDeviceInfo>().GetCarrierName();
            // An empty or null carrier, for example on a device without a SIM, is sent as "n.a.".
            carrierName = string.IsNullOrEmpty(carrierName) ? "n.a." : carrierName;
            string deviceName = DeviceInfo.Model;

            // CardNum uses null-conditional access, so it is null when there is no settings object
            // or no logged-in user.
            var data = new SupportData
            {
                App = new SupportApp
                {
                    Name = appName,
                    Version = appVersion,
                },
                CarrierName = carrierName,
                Device = new Models.Device
                {
                    Name = deviceName,
                    Version = DeviceInfo.DeviceType.ToString(),
                },
                OS = new OS
                {
                    Name = DeviceInfo.Platform.ToString(),
                    Version = DeviceInfo.VersionString,
                },
                Request = ErrorInput,
                User = new SupportUser
                {
                    Name = Name,
                    EMail = Email,
                    Phone = Phone,
                    CardNum = Settings?.User?.CardNum
                }
            };

            // The boolean result decides which popup SendTabbed shows.
            return await Repository.PostSupportRequest(data);
        }
    }
}
