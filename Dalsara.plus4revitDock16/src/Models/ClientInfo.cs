/*
 * Holds the user's contact details, bound to a form through INotifyPropertyChanged and
 * IDataErrorInfo, and saved as XML under the roaming application-data folder. Each indexer call
 * validates one field and records pass or fail in errors. It returns the message only when
 * SupressErrors is false, so a form shows nothing while HasErrors still sees failures. Load
 * returns a blank instance when the file is missing or unreadable. ClientInfoSingleton loads once
 * on first access and then reuses that instance.
 */
using Dalsara.plus4revitDock16.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace Dalsara.plus4revitDock16.Models
{
    public class ClientInfo : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// XmlIgnore keeps the flag out of the saved file, so every new or loaded instance starts
        /// with errors hidden.
        /// </summary>
        [XmlIgnore]
        public bool SupressErrors = true;
        /// <summary>
        /// Caches per field whether it failed its last validation.
        /// </summary>
        Dictionary<string, bool> errors = new Dictionary<string, bool>();
        
        public ClientInfo()
        {
        }
        /// <summary>
        /// ComputerID is the only property with no validation rule in the indexer.
        /// </summary>
        private string computerID = "";
        public string ComputerID
        {
            get { return computerID; }
            set { computerID = value; OnPropertyChanged("ComputerID"); }
        }

        private string firstname="";
        public string Firstname
        {
            get { return firstname; }
            set { firstname = value; OnPropertyChanged("Firstname"); }
        }

        private string surname = "";
        public string Surname
        {
            get { return surname; }
            set { surname = value; OnPropertyChanged("Surname"); }
        }
        
        private string company = "";
        public string Company
        {
            get { return company; }
            set { company = value; OnPropertyChanged("Company"); }
        }

        private string jobTitle = "";
        public string JobTitle
        {
            get { return jobTitle; }
            set { jobTitle = value; OnPropertyChanged("JobTitle"); }
        }

        private string email = "";
        public string Email
        {
            get { return email; }
            set { email = value; OnPropertyChanged("Email"); }
        }

        private string phone = "";
        public string Phone
        {
            get { return phone; }
            set { phone = value; OnPropertyChanged("Phone"); }
        }

        private string country = "";
        public string Country
        {
            get { return country; }
            set { country = value; OnPropertyChanged("Country"); }
        }

        #region IDataErrorInfo Members

        public string this[string columnName]
        {
            get
            {
                string error = null;
                string stringRequiredField = Ac.Mui.Localization.GetString("labelRequiredField", "Required field");
                // Column names not listed here produce no error and are recorded as passing.
                switch (columnName)
                {
                    case "Firstname":if(string.IsNullOrWhiteSpace(this.Firstname))
                    {
                        error = stringRequiredField;
                    }
                    break;
                    
                    case "Surname":if(string.IsNullOrWhiteSpace(this.Surname))
                    {
                        error = stringRequiredField;
                    }
                    break;

                    case "Company":if(string.IsNullOrWhiteSpace(this.Company))
                    {
                        error = stringRequiredField;
                    }
                        break;

                    case "JobTitle":if(string.IsNullOrWhiteSpace(this.JobTitle))
                    {
                        error = stringRequiredField;
                    }
                        break;

                    case "Email":if(string.IsNullOrWhiteSpace(this.Email))
                    {
                        error = stringRequiredField;
                    }
                    // IsValidEmail returns false for blank input, so an empty Email ends with the
                    // valid-email message rather than the required-field one.
                    if(!IsValidEmail(this.Email))
                    {
                        error = Ac.Mui.Localization.GetString("messageEnterValidEmail", "Enter valid email");
                    }
                        break;

                    case "Phone": if(string.IsNullOrWhiteSpace(this.Phone))
                    {
                        error = stringRequiredField;
                    }
                        break;

                    case "Country": 
                    if (string.IsNullOrWhiteSpace(this.Country))
                    {
                        error = stringRequiredField;
                    }
                        break;

                }
                if (errors.ContainsKey(columnName))
                {
                    errors[columnName] = (error == null) ? false : true;
                }
                else
                {
                    errors.Add(columnName, (error == null) ? false : true);
                }
                // The result is already recorded in errors before this, so hiding it does not
                // affect HasErrors.
                if (SupressErrors)
                {
                    return null;
                }
                return error;
            }
        }

        public bool HasErrors()
        {
            try
            {
                // Every field is validated here, so details never shown in a form count too.
                foreach (string field in new[] { "Firstname", "Surname", "Company", "JobTitle", "Email", "Phone", "Country" })
                {
                    // The result is discarded. The call is made only to refresh errors for this
                    // field.
                    string error = this[field];
                }
                return errors.Values.Any(x => x);
            }
            catch { }
            // If validation throws, the method reports no errors.
            return false;
        }

        private bool IsValidEmail(string email)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(email))
                {
   
                    var addr = new System.Net.Mail.MailAddress(email);
                    return addr.Address == email;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

         
        public string Error
        {
            // Always null, so the form never shows an object-level error.
            get { return null; }
        }

        #endregion


        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName = null)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion INotifyPropertyChanged Members

        /// <summary>
        /// The Create option makes sure the application-data folder exists. The vendor and Dock
        /// subfolders beneath it are created by Persist.
        /// </summary>
        static string path = System.IO.Path.Combine( System.IO.Path.Combine (Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create),"Example Vendor","Dock"),"ClientInfo.xml");

        public void Persist()
        {
            if (!Directory.Exists(System.IO.Path.GetDirectoryName(path)))
            {
                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
            }
            XmlSerializerUtils.SerializeXml(this, path);
        }

        public static ClientInfo Load()
        {
            ClientInfo ci = null;
            try
            {
                // Any exception, such as a missing or malformed file, is swallowed, and the null
                // check below supplies a blank instance.
                ci = XmlSerializerUtils.DeserializeXmlFromPath(typeof(ClientInfo), path) as ClientInfo;
            }
            catch {
            }
            if (ci == null)
            {
                ci = new ClientInfo();
            }
            return ci;
        }

        static ClientInfo _clientInfoSingleton = null;

        public static ClientInfo ClientInfoSingleton
        {
            get
            {
                // Load never returns null, so after the first access this field is set and the
                // file is not read again. Changes to other ClientInfo instances do not reach it.
                if (_clientInfoSingleton == null)
                {
                    _clientInfoSingleton = Load();
                }
                return _clientInfoSingleton;
            }
        }

    }
}
