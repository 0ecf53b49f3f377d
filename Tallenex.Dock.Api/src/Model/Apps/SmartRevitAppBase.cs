/*
 * Extends AppDescription with the assembly, class, icon and config locations used to load an app,
 * plus ribbon and app-window visibility flags. The copy constructor turns an existing description
 * into this type by copying, through reflection, every field AppDescription declares. Catalogue
 * data therefore carries over, while the fields added here keep their defaults.
 */
using System;
using System.Linq;
using System.Reflection;

namespace Tallenex.Dock.Api.Model.Apps
{
    public class SmartRevitAppBase : AppDescription
    {
        private string icAssemblyLocation;
        private string icIconLocation;
        private string icAppConfigLocation;
        private string icClassName;
        private string assemblyName;
        private bool isVisibleInRevitRibbon;
        private bool isVisibleInAppWindow=true;
      

        public SmartRevitAppBase(AppDescription from):base()
        {
            
            try
            {
                // Copies each instance field AppDescription declares, public or private, including
                // auto-property and event backing fields, so PropertyChanged subscribers carry
                // over too; references such as Tags are shared, not cloned. If from is null or a
                // copy throws, the exception is swallowed and the remaining fields keep their
                // defaults.
                FieldInfo[] fields = typeof(AppDescription).GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                foreach (FieldInfo field in fields)
                {
                    field.SetValue(this, field.GetValue(from));


                    

                }
            }
            catch
            {

              
            }


        }

        public SmartRevitAppBase():base()
        {
            
           
        }

        public bool IsVisibleInRevitRibbon
        {
            get { return isVisibleInRevitRibbon; }
            set { isVisibleInRevitRibbon = value; }
        }

        

        public string AssemblyName
        {
            get { return assemblyName; }
            set { assemblyName = value; }
        }

        public string AppConfigLocation
        {
            get { return icAppConfigLocation; }
            set { icAppConfigLocation = value; }
        }

        public string ClassName
        {
            get { return icClassName; }
            set { icClassName = value; }
        }

        public string AssemblyLocation
        {
            get { return icAssemblyLocation; }
            set { icAssemblyLocation = value; }
        }
        
        public string IconLocation
        {
            get { return icIconLocation; }
            set { icIconLocation = value; }
        }

        public string AppLocation
        {
            // Strips "AppConfig.xml" from the config path, e.g. "C:\Apps\X\AppConfig.xml" gives
            // "C:\Apps\X\"; AppConfigLocation must be set first or this throws.
            get { return icAppConfigLocation.Replace("AppConfig.xml", "") ; }
        }

        public bool IsVisibleInAppWindow
        {
            get
            {
                return this.isVisibleInAppWindow;
            }
            set
            {
                isVisibleInAppWindow = value;
                
                OnPropertyChanged("IsVisibleInAppWindow");
            }
        }
    }
}
