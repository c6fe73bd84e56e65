namespace Cyrenex.Apps.CamlBuilder.ViewModel
{
    using GalaSoft.MvvmLight;
    using System;
    using System.Collections.ObjectModel;
    using System.Data;
    using System.Linq;
    using System.Net;
    using Cyrenex.Apps.CamlBuilder.Common;
    using Cyrenex.Apps.CamlBuilder.Forms;
    using Cyrenex.Apps.CamlBuilder.Model;
    using System.ComponentModel;
    using FluentValidation;
    using System.Threading.Tasks;
    using System.Windows;
    using FluentValidation.Results;

    /// <summary>
    /// Main View Model
    /// </summary>
    /// <seealso cref="GalaSoft.MvvmLight.ViewModelBase" />
    /// <seealso cref="System.ComponentModel.IDataErrorInfo" />
    public class MainViewModel : ViewModelBase, IDataErrorInfo
    {
        private ObservableCollection<Connection> connections;

        private Registration registration;

        private bool isEnabled;

        private bool isEnabledPopUp;

        private string opacity;

        private string opacityPopUp;

        private string errorMessage;

        private string responseMessage;

        private Visibility registrationVisibility;

        private Visibility verificationVisibility;

        private string code;

        private Visibility popUpVisibility;

        private bool isBusy;

        private Registration form;

        private string name;

        private string companyEmail;

        private string companyName;

        private string phoneNumber = string.Empty;

        private string country = string.Empty;

        private string[] countryNames = Countries.Names;

        private bool isListSelected;
        private bool isConnectionSelected;
        private bool isDirty;
        /// <summary>
        /// Initializes a new instance of the <see cref="MainViewModel"/> class.
        /// </summary>
        public MainViewModel()
        {
            // IsBusy stays true for the whole constructor, so the UI shows the busy state while
            // the saved connections and registration are loaded from disk.
            this.IsBusy = true;
            // A ListChanged message only ever sets the flag to true. TriggerConnect is the one
            // place that clears it.
            this.MessengerInstance.Register<ListChanged>(this, l =>
            {
                this.IsListSelected = true;
            });

            // The broadcast collection replaces the current one. An empty broadcast collection is
            // swapped for the connections stored in XML by the Connections setter.
            this.MessengerInstance.Register<ConnectionsChanged>(this, l =>
            {
                this.Connections = l.Connections;
                this.IsConnectionSelected = true;
            });
            // Assigning an empty collection here makes the setter load the saved connections from
            // XML instead of leaving the list empty.
            this.Connections = new ObservableCollection<Connection>();

            // The setter discards this new instance and replaces it with the registration read
            // from XML, so a non-null value is only a trigger for the load.
            this.Registration = new Registration();

            // The stored IsRegistered value is compared after DecryptTDC, and only the exact
            // string "true" unlocks the tool. Anything else, including a null registration, shows
            // the registration pop-up.
            if (this.Registration != null && Util.DecryptTDC(this.Registration.IsRegistered) == "true")
            {
                this.PopUpVisibility = Visibility.Collapsed;

                this.ErrorMessage = string.Empty;
                this.ResponseMessage = string.Empty;

                this.IsEnabled = true;
            }
            else
            {
                this.IsEnabled = false;
                this.IsEnabledPopUp = true;
                // Opacity is a string because it is bound straight to the view. 0.6 dims the main
                // screen behind the pop-up, which stays at full opacity.
                this.Opacity = "0.6";
                this.OpacityPopUp = "1";

                this.Form = new Registration();

                // The validator exists only on this branch. SelfValidate uses it once isDirty is
                // set, so an already registered instance must never reach validation.
                this.RegistrationValidator = new RegistrationValidator();

                // The first country name is preselected so that the Country rule passes unless the
                // user clears it.
                this.Country = CountryNames[0];

                // Keeping isDirty false means IDataErrorInfo reports no errors before the first
                // submit, so an untouched form does not open in red.
                this.isDirty = false;

                this.RegistrationVisibility = Visibility.Visible;
                this.VerificationVisibility = Visibility.Collapsed;
                this.PopUpVisibility = Visibility.Visible;

                this.ErrorMessage = string.Empty;
                this.ResponseMessage = string.Empty;
            }

            this.IsBusy = false;
        }

        /// <summary>
        /// Gets or sets the query.
        /// </summary>
        /// <value>The query.</value>
        public Query Query { get; set; }

        /// <summary>
        /// Gets or sets the connections.
        /// </summary>
        /// <value>The connections.</value>
        public ObservableCollection<Connection> Connections
        {
            get
            {
                return this.connections;
            }

            set
            {
                // A null value is stored as is. Only a non-null, empty collection triggers a
                // reload from XML, so a caller cannot clear the list by passing an empty
                // collection.
                this.connections = value;
                if (this.connections != null && this.connections.Count == 0)
                {
                    this.connections = ConnectionHub.GetConnectionsFromXml<Connection>().ToObservableCollection();
                }

                this.RaisePropertyChanged("Connections");
            }
        }

        /// <summary>
        /// Gets or sets the registration.
        /// </summary>
        /// <value>The registration.</value>
        public Registration Registration
        {
            get
            {
                return this.registration;
            }

            // No change notification is raised here, so bindings to Registration do not refresh
            // when it is reassigned.
            set
            {
                this.registration = value;
                // Any non-null value is replaced by the persisted registration, so the assigned
                // object's contents are never kept. Null stays null.
                if (this.registration != null)
                {
                    this.registration = RegistrationHub.GetRegistrationFromXml<Registration>();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is enabled.
        /// </summary>
        /// <value><c>true</c> if this instance is enabled; otherwise, <c>false</c>.</value>
        public bool IsEnabled
        {
            get
            {
                return this.isEnabled;
            }

            set
            {
                this.isEnabled = value;
                this.RaisePropertyChanged("IsEnabled");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is enabled pop up.
        /// </summary>
        /// <value><c>true</c> if this instance is enabled pop up; otherwise, <c>false</c>.</value>
        public bool IsEnabledPopUp
        {
            get
            {
                return this.isEnabledPopUp;
            }

            set
            {
                this.isEnabledPopUp = value;
                this.RaisePropertyChanged("IsEnabledPopUp");
            }
        }

        /// <summary>
        /// Gets or sets the opacity.
        /// </summary>
        /// <value>The opacity.</value>
        public string Opacity
        {
            get
            {
                return this.opacity;
            }

            set
            {
                this.opacity = value;
                this.RaisePropertyChanged("Opacity");
            }
        }

        /// <summary>
        /// Gets or sets the opacity pop up.
        /// </summary>
        /// <value>The opacity pop up.</value>
        public string OpacityPopUp
        {
            get
            {
                return this.opacityPopUp;
            }

            set
            {
                this.opacityPopUp = value;
                this.RaisePropertyChanged("OpacityPopUp");
            }
        }

        /// <summary>
        /// Gets or sets the error message.
        /// </summary>
        /// <value>The error message.</value>
        public string ErrorMessage
        {
            get
            {
                return this.errorMessage;
            }

            set
            {
                this.errorMessage = value;
                this.RaisePropertyChanged("ErrorMessage");
            }
        }

        /// <summary>
        /// Gets or sets the response message.
        /// </summary>
        /// <value>The response message.</value>
        public string ResponseMessage
        {
            get
            {
                return this.responseMessage;
            }

            set
            {
                this.responseMessage = value;
                this.RaisePropertyChanged("ResponseMessage");
            }
        }

        /// <summary>
        /// Gets or sets the registration visibility.
        /// </summary>
        /// <value>The registration visibility.</value>
        public Visibility RegistrationVisibility
        {
            get
            {
                return this.registrationVisibility;
            }

            set
            {
                this.registrationVisibility = value;
                this.RaisePropertyChanged("RegistrationVisibility");
            }
        }

        /// <summary>
        /// Gets or sets the verification visibility.
        /// </summary>
        /// <value>The verification visibility.</value>
        public Visibility VerificationVisibility
        {
            get
            {
                return this.verificationVisibility;
            }

            set
            {
                this.verificationVisibility = value;
                this.RaisePropertyChanged("VerificationVisibility");
            }
        }

        /// <summary>
        /// Gets or sets the code.
        /// </summary>
        /// <value>The code.</value>
        public string Code
        {
            get
            {
                return this.code;
            }

            set
            {
                this.code = value;
                this.RaisePropertyChanged("Code");
            }
        }

        /// <summary>
        /// Gets or sets the pop up visibility.
        /// </summary>
        /// <value>The pop up visibility.</value>
        public Visibility PopUpVisibility
        {
            get
            {
                return this.popUpVisibility;
            }

            set
            {
                this.popUpVisibility = value;
                this.RaisePropertyChanged("PopUpVisibility");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is busy.
        /// </summary>
        /// <value><c>true</c> if this instance is busy; otherwise, <c>false</c>.</value>
        public bool IsBusy
        {
            get
            {
                return this.isBusy;
            }

            set
            {
                this.isBusy = value;
                this.RaisePropertyChanged("IsBusy");
            }
        }

        /// <summary>
        /// Gets or sets the form.
        /// </summary>
        /// <value>The form.</value>
        public Registration Form
        {
            get
            {
                return this.form;
            }

            set
            {
                this.form = value;
                this.RaisePropertyChanged("Form");
            }
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get
            {
                return this.name;
            }

            set
            {
                this.name = value;
                this.RaisePropertyChanged("Name");
            }
        }

        /// <summary>
        /// Gets or sets the company email.
        /// </summary>
        /// <value>The company email.</value>
        public string CompanyEmail
        {
            get
            {
                return this.companyEmail;
            }

            set
            {
                this.companyEmail = value;
                this.RaisePropertyChanged("CompanyEmail");
            }
        }

        /// <summary>
        /// Gets or sets the name of the company.
        /// </summary>
        /// <value>The name of the company.</value>
        public string CompanyName
        {
            get
            {
                return this.companyName;
            }

            set
            {
                this.companyName = value;
                this.RaisePropertyChanged("CompanyName");
            }
        }

        /// <summary>
        /// Gets or sets the phone number.
        /// </summary>
        /// <value>The phone number.</value>
        public string PhoneNumber
        {
            get
            {
                return this.phoneNumber;
            }

            set
            {
                this.phoneNumber = value;
                this.RaisePropertyChanged("PhoneNumber");
            }
        }

        /// <summary>
        /// Gets or sets the country.
        /// </summary>
        /// <value>The country.</value>
        public string Country
        {
            get
            {
                return this.country;
            }

            set
            {
                this.country = value;
                this.RaisePropertyChanged("Country");
            }
        }

        /// <summary>
        /// Gets or sets the country names.
        /// </summary>
        /// <value>The country names.</value>
        public string[] CountryNames
        {
            get
            {
                return this.countryNames;
            }

            // No change notification is raised, so a new array set after binding does not reach
            // the view.
            set
            {
                this.countryNames = value;
            }
        }

        /// <summary>
        /// Gets the registration validator.
        /// </summary>
        /// <value>The registration validator.</value>
        public AbstractValidator<MainViewModel> RegistrationValidator { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is list selected.
        /// </summary>
        /// <value><c>true</c> if this instance is list selected; otherwise, <c>false</c>.</value>
        public bool IsListSelected
        {
            get
            {
                return this.isListSelected;
            }

            set
            {
                this.isListSelected = value;
                this.RaisePropertyChanged("IsListSelected");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is connection selected.
        /// </summary>
        /// <value><c>true</c> if this instance is connection selected; otherwise, <c>false</c>.</value>
        public bool IsConnectionSelected
        {
            get
            {
                return this.isConnectionSelected;
            }

            set
            {
                this.isConnectionSelected = value;
                this.RaisePropertyChanged("IsConnectionSelected");
            }
        }

        /// <summary>
        /// Triggers the connect.
        /// </summary>
        public void TriggerConnect()
        {
            // Connecting again invalidates the chosen list. The flag is cleared before
            // ConnectedToSP is sent so that a later ListChanged message can set it again.
            if (this.IsListSelected)
            {
                this.IsListSelected = false;
            }

            this.MessengerInstance.Send(new ConnectedToSP());
        }

        /// <summary>
        /// Gets or sets the license.
        /// </summary>
        /// <value>The license.</value>
        private LicenseDetails License { get; set; }

        /// <summary>
        /// Gets or sets the verification code.
        /// </summary>
        /// <value>The verification code.</value>
        private string VerificationCode { get; set; }

        /// <summary>
        /// Validates the registration form.
        /// </summary>
        /// <returns>ValidationResult.</returns>
        private ValidationResult SelfValidate()
        {
            // This returns null before the first submit. Every caller must handle a null result,
            // as Error and the indexer do.
            if (!this.isDirty)
            {
                return null;
            }

            return this.RegistrationValidator.Validate(this);
        }

        /// <summary>
        /// Gets an error message indicating what is wrong with this object.
        /// </summary>
        /// <value>The error.</value>
        public string Error
        {
            get
            {
                var result = this.SelfValidate();

                // All messages are joined with commas into one string, with no space after the
                // comma.
                if (result != null && result.Errors.Any())
                {
                    return string.Join(",", result.Errors.Select(p => p.ErrorMessage));
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the error message for the property with the given name.
        /// </summary>
        /// <param name="columnName">Name of the column.</param>
        /// <returns>System.String.</returns>
        string IDataErrorInfo.this[string columnName]
        {
            // WPF calls this for each bound property. A null result or no matching error returns
            // an empty string, which WPF treats as valid.
            get
            {
                var result = this.SelfValidate();

                if (result == null)
                {
                    return string.Empty;
                }

                // Property names are matched case-insensitively. Only the first error for a
                // property is shown.
                var error = result.Errors.FirstOrDefault(x => string.Compare(x.PropertyName, columnName, true) == 0);

                if (error == null)
                {
                    return string.Empty;
                }

                return error.ErrorMessage;
            }
        }

        /// <summary>
        /// Country is left unchanged, so it keeps the last selection rather than returning to the
        /// first entry.
        /// </summary>
        public void ClearFormBindings()
        {
            this.Name = string.Empty;
            this.CompanyEmail = string.Empty;
            this.PhoneNumber = string.Empty;
            this.CompanyName = string.Empty;
        }

        /// <summary>
        /// Saves the registration.
        /// </summary>
        /// <returns>Task.</returns>
        public async Task SaveRegistration()
        {
            try
            {
                this.IsBusy = true;
                //// registration form values

                this.isDirty = true;
                this.RaisePropertyChanged("Name");
                this.RaisePropertyChanged("Form");
                this.RaisePropertyChanged("PhoneNumber");
                this.RaisePropertyChanged("CompanyName");
                this.RaisePropertyChanged("Country");
                this.RaisePropertyChanged("CompanyEmail");
                this.ErrorMessage = string.Empty;

                // The result cannot be null here because isDirty was set above.
                if (this.SelfValidate().IsValid)
                {
                    // A fresh Registration is built from the bound fields, and RegistrationDate
                    // holds today's date at midnight.
                    this.Form = new Registration()
                    {
                        Name = this.Name,
                        BusinessEmail = this.CompanyEmail,
                        CompanyName = this.CompanyName,
                        PhoneNumber = this.PhoneNumber,
                        Country = this.Country,
                        RegistrationDate = DateTime.Today
                    };

                    // The IP and MAC lookups can throw, for example on a DNS failure. The catch
                    // below shows that message and the verification view stays hidden.
                    string ipAddress = GetIpAddress();
                    string macId = GetMacAddress();
                    string domain = Environment.UserDomainName;
                    string machineName = Environment.MachineName;

                    // A new code replaces any earlier one, so only the most recently sent code
                    // verifies.
                    this.VerificationCode = GenerateVerificationCode();
                    MailService service = new MailService(this.CompanyEmail, this.Form.Name, this.VerificationCode);

                    // The mail is sent on a worker thread to keep the UI responsive. An exception
                    // from sending surfaces through await into the catch.
                    await Task.Factory.StartNew(() => service.SendVerificationMail());

                    // The license is built only after the mail send returns, so a failed send
                    // leaves License unset. The MAC address fills both machineId and macId.
                    this.License = new LicenseDetails() { name = this.Form.Name, businessEmail = this.Form.BusinessEmail, companyName = this.Form.CompanyName, phoneNumber = this.Form.PhoneNumber, country = this.Form.Country, registrationDate = this.Form.RegistrationDate.ToString(), productGuid = this.Form.ProductGuid, additionalParameters = new additionalParameters { iPAddress = ipAddress, machineId = macId, macId = macId, domain = domain, MachineName = machineName } };

                    // The view switches to verification only when validation passed and the mail
                    // was sent without an exception.
                    this.RegistrationVisibility = Visibility.Collapsed;
                    this.VerificationVisibility = Visibility.Visible;
                }
                else
                {
                    // Raising these again makes the bound controls re-read their errors after a
                    // failed validation.
                    this.RaisePropertyChanged("Form");
                    this.RaisePropertyChanged("Name");
                    this.RaisePropertyChanged("CompanyEmail");
                    this.RaisePropertyChanged("PhoneNumber");
                }
            }
            catch (Exception err)
            {
                this.ErrorMessage = err.Message;
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        /// <summary>
        /// Resends the verification code.
        /// </summary>
        /// <returns>Task.</returns>
        public async Task ResendVerificationCode()
        {
            try
            {
                this.IsBusy = true;

                // This uses Form.Name, which SaveRegistration copied from the bound fields,
                // together with the current CompanyEmail binding.
                if (this.Form.Name != string.Empty && this.CompanyEmail != string.Empty)
                {
                    // Resending replaces the stored code, so a code from an earlier mail no longer
                    // matches.
                    this.VerificationCode = GenerateVerificationCode();
                    MailService service = new MailService(this.CompanyEmail, this.Form.Name, this.VerificationCode);

                    await Task.Factory.StartNew(() => service.SendVerificationMail());

                    this.ResponseMessage = "Verification Code Sent Successfully";
                }
            }
            catch
            {
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        /// <summary>
        /// Verifies this instance.
        /// </summary>
        /// <returns>Task.</returns>
        public async Task Verify()
        {
            try
            {
                this.IsBusy = true;
                // This is an ordinal, case-sensitive string comparison against the last code sent.
                if (this.VerificationCode == this.Code)
                {
                    LicensingService licensingService = new LicensingService();
                    // The license post runs on a worker thread. A false result is reported as a
                    // failure, and an exception is shown through the catch.
                    bool result = await Task.Factory.StartNew<bool>(() => licensingService.PostRegistrationRequest(this.License));

                    if (result)
                    {
                        // The value is written with EncryptTDC because the constructor unlocks the
                        // tool only when DecryptTDC of this field equals "true".
                        this.Form.IsRegistered = Util.EncryptTDC("true");
                        this.Form.VerificationCode = this.VerificationCode;
                        // The registration is persisted before the UI unlocks, so the next start
                        // skips the pop-up.
                        RegistrationHub.SaveRegistrationToXML(this.Form);

                        this.IsEnabled = true;
                        this.IsEnabledPopUp = false;
                        this.Opacity = "1";
                        this.OpacityPopUp = "1";

                        // The form is reset so that a later display of the pop-up starts empty.
                        this.Form = new Registration();
                        this.RegistrationValidator = new RegistrationValidator();

                        this.RegistrationVisibility = Visibility.Visible;
                        this.VerificationVisibility = Visibility.Collapsed;
                        this.PopUpVisibility = Visibility.Collapsed;
                        this.ResponseMessage = "Registration Successful";
                    }
                    else
                    {
                        this.ErrorMessage = "Registration Failed";
                    }
                }
                else
                {
                    this.ErrorMessage = "Incorrect Verification Code";
                }
            }
            catch (Exception err)
            {
                this.ErrorMessage = err.Message;
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        /// <summary>
        /// Backs to registration form.
        /// </summary>
        public void BackToRegistrationForm()
        {
            try
            {
                this.RegistrationVisibility = Visibility.Visible;
                this.VerificationVisibility = Visibility.Collapsed;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Generates the verification code.
        /// </summary>
        /// <returns>System.String.</returns>
        private static string GenerateVerificationCode()
        {
            // A cryptographic generator is used so the emailed code cannot be predicted from
            // earlier ones.
            using (var random = new System.Security.Cryptography.RNGCryptoServiceProvider())
            {
                byte[] bytes = new byte[4];
                random.GetBytes(bytes);
                uint value = BitConverter.ToUInt32(bytes, 0);
                return (100001 + (value % 899998)).ToString();
            }
        }

        /// <summary>
        /// Gets the ip address.
        /// </summary>
        /// <returns>System.String.</returns>
        public static string GetIpAddress()
        {
            // An empty host name makes GetHostEntry resolve the local machine. Only IPv4
            // (InterNetwork) addresses are kept.
            var ipEntry = Array.FindAll(Dns.GetHostEntry(string.Empty).AddressList, a => a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork);

            if (ipEntry != null && ipEntry.Length > 0)
            {
                return ipEntry.FirstOrDefault().ToString();
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the mac address.
        /// </summary>
        /// <returns>System.String.</returns>
        public static string GetMacAddress()
        {
            var nics = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();
            string mac = string.Empty;
            foreach (var nic in nics)
            {
                // Interfaces with an empty physical address, such as loopback, leave mac empty, so
                // the loop keeps searching until one is found.
                if (mac == string.Empty)
                {
                    mac = nic.GetPhysicalAddress().ToString();
                }
            }

            return mac;
        }
    }
}
