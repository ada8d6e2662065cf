namespace ZwMigRes.Properties;


[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
[global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
internal class SupportProductVersion {
    
    private static global::System.Resources.ResourceManager resourceMan;
    
    private static global::System.Globalization.CultureInfo resourceCulture;
    
    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
    internal SupportProductVersion() {
    }
    
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static global::System.Resources.ResourceManager ResourceManager {
        get {
            if (object.ReferenceEquals(resourceMan, null)) {
                global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ZwMigRes.Properties.SupportProductVersion", typeof(SupportProductVersion).Assembly);
                resourceMan = temp;
            }
            return resourceMan;
        }
    }
    
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static global::System.Globalization.CultureInfo Culture {
        get {
            return resourceCulture;
        }
        set {
            resourceCulture = value;
        }
    }
    
    internal static string Earlier {
        get {
            return ResourceManager.GetString("Earlier", resourceCulture);
        }
    }
    
    internal static string Later {
        get {
            return ResourceManager.GetString("Later", resourceCulture);
        }
    }
    
    internal static string Unknow {
        get {
            return ResourceManager.GetString("Unknow", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_2018 {
        get {
            return ResourceManager.GetString("ZALDELIX_2018", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_2018_SP1 {
        get {
            return ResourceManager.GetString("ZALDELIX_2018_SP1", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_2018_SP2 {
        get {
            return ResourceManager.GetString("ZALDELIX_2018_SP2", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_2019 {
        get {
            return ResourceManager.GetString("ZALDELIX_2019", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_2019_SP1 {
        get {
            return ResourceManager.GetString("ZALDELIX_2019_SP1", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_2019_SP2 {
        get {
            return ResourceManager.GetString("ZALDELIX_2019_SP2", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_2020 {
        get {
            return ResourceManager.GetString("ZALDELIX_2020", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_2020_SP1 {
        get {
            return ResourceManager.GetString("ZALDELIX_2020_SP1", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_2020_SP2 {
        get {
            return ResourceManager.GetString("ZALDELIX_2020_SP2", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Arc_2018 {
        get {
            return ResourceManager.GetString("ZALDELIX_Arc_2018", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Arc_2018_SP1 {
        get {
            return ResourceManager.GetString("ZALDELIX_Arc_2018_SP1", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Arc_2018_SP2 {
        get {
            return ResourceManager.GetString("ZALDELIX_Arc_2018_SP2", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Arc_2019 {
        get {
            return ResourceManager.GetString("ZALDELIX_Arc_2019", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Arc_2019_SP1 {
        get {
            return ResourceManager.GetString("ZALDELIX_Arc_2019_SP1", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Arc_2019_SP2 {
        get {
            return ResourceManager.GetString("ZALDELIX_Arc_2019_SP2", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Arc_2020 {
        get {
            return ResourceManager.GetString("ZALDELIX_Arc_2020", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Arc_2020_SP1 {
        get {
            return ResourceManager.GetString("ZALDELIX_Arc_2020_SP1", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Arc_2020_SP2 {
        get {
            return ResourceManager.GetString("ZALDELIX_Arc_2020_SP2", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Mech_2018 {
        get {
            return ResourceManager.GetString("ZALDELIX_Mech_2018", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Mech_2018_SP1 {
        get {
            return ResourceManager.GetString("ZALDELIX_Mech_2018_SP1", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Mech_2018_SP2 {
        get {
            return ResourceManager.GetString("ZALDELIX_Mech_2018_SP2", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Mech_2019 {
        get {
            return ResourceManager.GetString("ZALDELIX_Mech_2019", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Mech_2019_SP1 {
        get {
            return ResourceManager.GetString("ZALDELIX_Mech_2019_SP1", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Mech_2019_SP2 {
        get {
            return ResourceManager.GetString("ZALDELIX_Mech_2019_SP2", resourceCulture);
        }
    }

    internal static string ZALDELIX_Mech_2020 {
        get {
            return ResourceManager.GetString("ZALDELIX_Mech_2020", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Mech_2020_SP1 {
        get {
            return ResourceManager.GetString("ZALDELIX_Mech_2020_SP1", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Mech_2020_SP2 {
        get {
            return ResourceManager.GetString("ZALDELIX_Mech_2020_SP2", resourceCulture);
        }
    }
}
