namespace ZwMigRes.Properties;



[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
[global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
internal class ProductGUID {
    
    private static global::System.Resources.ResourceManager resourceMan;
    
    private static global::System.Globalization.CultureInfo resourceCulture;
    
    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
    internal ProductGUID() {
    }
    
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static global::System.Resources.ResourceManager ResourceManager {
        get {
            if (object.ReferenceEquals(resourceMan, null)) {
                global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ZwMigRes.Properties.ProductGUID", typeof(ProductGUID).Assembly);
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

    internal static string ZALDELIX_2018_cs_CZ {
        get {
            return ResourceManager.GetString("ZALDELIX_2018_cs_CZ", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_2018_de_DE {
        get {
            return ResourceManager.GetString("ZALDELIX_2018_de_DE", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_2018_en_US {
        get {
            return ResourceManager.GetString("ZALDELIX_2018_en_US", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_2018_es_ES {
        get {
            return ResourceManager.GetString("ZALDELIX_2018_es_ES", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_2018_fr_FR {
        get {
            return ResourceManager.GetString("ZALDELIX_2018_fr_FR", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_2018_hu_HU {
        get {
            return ResourceManager.GetString("ZALDELIX_2018_hu_HU", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_2018_it_IT {
        get {
            return ResourceManager.GetString("ZALDELIX_2018_it_IT", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_2018_ja_JP {
        get {
            return ResourceManager.GetString("ZALDELIX_2018_ja_JP", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_2018_ko_KR {
        get {
            return ResourceManager.GetString("ZALDELIX_2018_ko_KR", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_2018_pl_PL {
        get {
            return ResourceManager.GetString("ZALDELIX_2018_pl_PL", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_2018_pt_BR {
        get {
            return ResourceManager.GetString("ZALDELIX_2018_pt_BR", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_2018_ru_RU {
        get {
            return ResourceManager.GetString("ZALDELIX_2018_ru_RU", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_2018_tr_TR {
        get {
            return ResourceManager.GetString("ZALDELIX_2018_tr_TR", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_2018_zh_CN {
        get {
            return ResourceManager.GetString("ZALDELIX_2018_zh_CN", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_2018_zh_TW {
        get {
            return ResourceManager.GetString("ZALDELIX_2018_zh_TW", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_2019_cs_CZ {
        get {
            return ResourceManager.GetString("ZALDELIX_2019_cs_CZ", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_2019_de_DE {
        get {
            return ResourceManager.GetString("ZALDELIX_2019_de_DE", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_2019_en_US {
        get {
            return ResourceManager.GetString("ZALDELIX_2019_en_US", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_2019_es_ES {
        get {
            return ResourceManager.GetString("ZALDELIX_2019_es_ES", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_2019_fr_FR {
        get {
            return ResourceManager.GetString("ZALDELIX_2019_fr_FR", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_2019_hu_HU {
        get {
            return ResourceManager.GetString("ZALDELIX_2019_hu_HU", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_2019_it_IT {
        get {
            return ResourceManager.GetString("ZALDELIX_2019_it_IT", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_2019_ja_JP {
        get {
            return ResourceManager.GetString("ZALDELIX_2019_ja_JP", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_2019_ko_KR {
        get {
            return ResourceManager.GetString("ZALDELIX_2019_ko_KR", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_2019_pl_PL {
        get {
            return ResourceManager.GetString("ZALDELIX_2019_pl_PL", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_2019_pt_BR {
        get {
            return ResourceManager.GetString("ZALDELIX_2019_pt_BR", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_2019_ru_RU {
        get {
            return ResourceManager.GetString

("ZALDELIX_2019_ru_RU", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_2019_tr_TR {
        get {
            return ResourceManager.GetString("ZALDELIX_2019_tr_TR", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_2019_zh_CN {
        get {
            return ResourceManager.GetString("ZALDELIX_2019_zh_CN", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_2019_zh_TW {
        get {
            return ResourceManager.GetString("ZALDELIX_2019_zh_TW", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_2020_cs_CZ {
        get {
            return ResourceManager.GetString("ZALDELIX_2020_cs_CZ", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_2020_de_DE {
        get {
            return ResourceManager.GetString("ZALDELIX_2020_de_DE", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_2020_en_US {
        get {
            return ResourceManager.GetString("ZALDELIX_2020_en_US", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_2020_es_ES {
        get {
            return ResourceManager.GetString("ZALDELIX_2020_es_ES", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_2020_fr_FR {
        get {
            return ResourceManager.GetString("ZALDELIX_2020_fr_FR", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_2020_hu_HU {
        get {
            return ResourceManager.GetString("ZALDELIX_2020_hu_HU", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_2020_it_IT {
        get {
            return ResourceManager.GetString("ZALDELIX_2020_it_IT", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_2020_ja_JP {
        get {
            return ResourceManager.GetString("ZALDELIX_2020_ja_JP", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_2020_ko_KR {
        get {
            return ResourceManager.GetString("ZALDELIX_2020_ko_KR", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_2020_pl_PL {
        get {
            return ResourceManager.GetString("ZALDELIX_2020_pl_PL", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_2020_pt_BR {
        get {
            return ResourceManager.GetString("ZALDELIX_2020_pt_BR", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_2020_ru_RU {
        get {
            return ResourceManager.GetString("ZALDELIX_2020_ru_RU", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_2020_tr_TR {
        get {
            return ResourceManager.GetString("ZALDELIX_2020_tr_TR", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_2020_zh_CN {
        get {
            return ResourceManager.GetString("ZALDELIX_2020_zh_CN", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_2020_zh_TW {
        get {
            return ResourceManager.GetString("ZALDELIX_2020_zh_TW", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Arc_2018_cs_CZ {
        get {
            return ResourceManager.GetString("ZALDELIX_Arc_2018_cs_CZ", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Arc_2018_de_DE {
        get {
            return ResourceManager.GetString("ZALDELIX_Arc_2018_de_DE", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Arc_2018_en_US {
        get {
            return ResourceManager.GetString("ZALDELIX_Arc_2018_en_US", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Arc_2018_es_ES {
        get {
            return ResourceManager.GetString("ZALDELIX_Arc_2018_es_ES", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Arc_2018_fr_FR {
        get {
            return ResourceManager.GetString("ZALDELIX_Arc_2018_fr_FR", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Arc_2018_hu_HU {
        get {
            return ResourceManager.GetString("ZALDELIX_Arc_2018_hu_HU", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Arc_2018_it_IT {
        get {
            return ResourceManager.GetString("ZALDELIX_Arc_2018_it_IT", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Arc_2018_ja_JP {
        get {
            return ResourceManager.GetString("ZALDELIX_Arc_2018_ja_JP", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Arc_2018_ko_KR {
        get {
            return ResourceManager.GetString("ZALDELIX_Arc_2018_ko_KR", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Arc_2018_pl_PL {
        get {
            return ResourceManager.GetString("ZALDELIX_Arc_2018_pl_PL", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Arc_2018_pt_BR {
        get {
            return ResourceManager.GetString("ZALDELIX_Arc_2018_pt_BR", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Arc_2018_ru_RU {
        get {
            return ResourceManager.GetString("ZALDELIX_Arc_2018_ru_RU", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Arc_2018_tr_TR {
        get {
            return ResourceManager.GetString("ZALDELIX_Arc_2018_tr_TR", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Arc_2018_zh_CN {
        get {
            return ResourceManager.GetString("ZALDELIX_Arc_2018_zh_CN", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Arc_2018_zh_TW {
        get {
            return ResourceManager.GetString("ZALDELIX_Arc_2018_zh_TW", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Arc_2019_cs_CZ {
        get {
            return ResourceManager.GetString("ZALDELIX_Arc_2019_cs_CZ", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Arc_2019_de_DE {
        get {
            return ResourceManager.GetString("ZALDELIX_Arc_2019_de_DE", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Arc_2019_en_US {
        get {
            return ResourceManager.GetString("ZALDELIX_Arc_2019_en_US", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Arc_2019_es_ES {
        get {
            return ResourceManager.GetString("ZALDELIX_Arc_2019_es_ES", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Arc_2019_fr_FR {
        get {
            return ResourceManager.GetString("ZALDELIX_Arc_2019_fr_FR", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Arc_2019_hu_HU {
        get {
            return ResourceManager.GetString("ZALDELIX_Arc_2019_hu_HU", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Arc_2019_it_IT {
        get {
            return ResourceManager.GetString("ZALDELIX_Arc_2019_it_IT", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Arc_2019_ja_JP {
        get {
            return ResourceManager.GetString("ZALDELIX_Arc_2019_ja_JP", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Arc_2019_ko_KR {
        get {
            return ResourceManager.GetString("ZALDELIX_Arc_2019_ko_KR", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Arc_2019_pl_PL {
        get {
            return ResourceManager.GetString("ZALDELIX_Arc_2019_pl_PL", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Arc_2019_pt_BR {
        get {
            return ResourceManager.GetString("ZALDELIX_Arc_2019_pt_BR", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Arc_2019_ru_RU {
        get {
            return ResourceManager.GetString("ZALDELIX_Arc_2019_ru_RU", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Arc_2019_tr_TR {
        get {
            return ResourceManager.GetString("ZALDELIX_Arc_2019_tr_TR", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Arc_2019_zh_CN {
        get {
            return ResourceManager.GetString("ZALDELIX_Arc_2019_zh_CN", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Arc_2019_zh_TW {
        get {
            return ResourceManager.GetString("ZALDELIX_Arc_2019_zh_TW", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Arc_2020_cs_CZ {
        get {
            return ResourceManager.GetString("ZALDELIX_Arc_2020_cs_CZ", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Arc_2020_de_DE {
        get {
            return ResourceManager.GetString("ZALDELIX_Arc_2020_de_DE", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Arc_2020_en_US {
        get {
            return ResourceManager.GetString("ZALDELIX_Arc_2020_en_US", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Arc_2020_es_ES {
        get {
            return ResourceManager.GetString("ZALDELIX_Arc_2020_es_ES", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Arc_2020_fr_FR {
        get {
            return ResourceManager.GetString("ZALDELIX_Arc_2020_fr_FR", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Arc_2020_hu_HU {
        get {
            return ResourceManager.GetString("ZALDELIX_Arc_2020_hu_HU", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Arc_2020_it_IT {
        get {
            return ResourceManager.GetString("ZALDELIX_Arc_2020_it_IT", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Arc_2020_ja_JP {
        get {
            return ResourceManager.GetString("ZALDELIX_Arc_2020_ja_JP", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Arc_2020_ko_KR {
        get {
            return ResourceManager.GetString("ZALDELIX_Arc_2020_ko_KR", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Arc_2020_pl_PL {
        get {
            return ResourceManager.GetString("ZALDELIX_Arc_2020_pl_PL", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Arc_2020_pt_BR {
        get {
            return ResourceManager.GetString("ZALDELIX_Arc_2020_pt_BR", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Arc_2020_ru_RU {
        get {
            return ResourceManager.GetString("ZALDELIX_Arc_2020_ru_RU", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Arc_2020_tr_TR {
        get {
            return ResourceManager.GetString("ZALDELIX_Arc_2020_tr_TR", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Arc_2020_zh_CN {
        get {
            return ResourceManager.GetString("ZALDELIX_Arc_2020_zh_CN", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Arc_2020_zh_TW {
        get {
            return ResourceManager.GetString("ZALDELIX_Arc_2020_zh_TW", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Mech_2018_cs_CZ {
        get {
            return ResourceManager.GetString("ZALDELIX_Mech_2018_cs_CZ", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Mech_2018_de_DE {
        get {
            return ResourceManager.GetString("ZALDELIX_Mech_2018_de_DE", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Mech_2018_en_US {
        get {
            return ResourceManager.GetString("ZALDELIX_Mech_2018_en_US", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Mech_2018_es_ES {
        get {
            return ResourceManager.GetString("ZALDELIX_Mech_2018_es_ES", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Mech_2018_fr_FR {
        get {
            return ResourceManager.GetString("ZALDELIX_Mech_2018_fr_FR", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Mech_2018_hu_HU {
        get {
            return ResourceManager.GetString("ZALDELIX_Mech_2018_hu_HU", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Mech_2018_it_IT {
        get {
            return ResourceManager.GetString("ZALDELIX_Mech_2018_it_IT", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Mech_2018_ja_JP {
        get {
            return ResourceManager.GetString("ZALDELIX_Mech_2018_ja_JP", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Mech_2018_ko_KR {
        get {
            return ResourceManager.GetString("ZALDELIX_Mech_2018_ko_KR", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Mech_2018_pl_PL {
        get {
            return ResourceManager.GetString("ZALDELIX_Mech_2018_pl_PL", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Mech_2018_pt_BR {
        get {
            return ResourceManager.GetString("ZALDELIX_Mech_2018_pt_BR", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Mech_2018_ru_RU {
        get {
            return ResourceManager.GetString("ZALDELIX_Mech_2018_ru_RU", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Mech_2018_tr_TR {
        get {
            return ResourceManager.GetString("ZALDELIX_Mech_2018_tr_TR", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Mech_2018_zh_CN {
        get {
            return ResourceManager.GetString("ZALDELIX_Mech_2018_zh_CN", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Mech_2018_zh_TW {
        get {
            return ResourceManager.GetString("ZALDELIX_Mech_2018_zh_TW", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Mech_2019_cs_CZ {
        get {
            return ResourceManager.GetString("ZALDELIX_Mech_2019_cs_CZ", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Mech_2019_de_DE {
        get {
            return ResourceManager.GetString("ZALDELIX_Mech_2019_de_DE", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Mech_2019_en_US {
        get {
            return ResourceManager.GetString("ZALDELIX_Mech_2019_en_US", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Mech_2019_es_ES {
        get {
            return ResourceManager.GetString("ZALDELIX_Mech_2019_es_ES", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Mech_2019_fr_FR {
        get {
            return ResourceManager.GetString("ZALDELIX_Mech_2019_fr_FR", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Mech_2019_hu_HU {
        get {
            return ResourceManager.GetString("ZALDELIX_Mech_2019_hu_HU", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Mech_2019_it_IT {
        get {
            return ResourceManager.GetString("ZALDELIX_Mech_2019_it_IT", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Mech_2019_ja_JP {
        get {
            return ResourceManager.GetString("ZALDELIX_Mech_2019_ja_JP", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Mech_2019_ko_KR {
        get {
            return ResourceManager.GetString("ZALDELIX_Mech_2019_ko_KR", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Mech_2019_pl_PL {
        get {
            return ResourceManager.GetString("ZALDELIX_Mech_2019_pl_PL", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Mech_2019_pt_BR {
        get {
            return ResourceManager.GetString("ZALDELIX_Mech_2019_pt_BR", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Mech_2019_ru_RU {
        get {
            return ResourceManager.GetString("ZALDELIX_Mech_2019_ru_RU", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Mech_2019_tr_TR {
        get {
            return ResourceManager.GetString("ZALDELIX_Mech_2019_tr_TR", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Mech_2019_zh_CN {
        get {
            return ResourceManager.GetString("ZALDELIX_Mech_2019_zh_CN", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Mech_2019_zh_TW {
        get {
            return ResourceManager.GetString("ZALDELIX_Mech_2019_zh_TW", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Mech_2020_cs_CZ {
        get {
            return ResourceManager.GetString("ZALDELIX_Mech_2020_cs_CZ", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Mech_2020_de_DE {
        get {
            return ResourceManager.GetString("ZALDELIX_Mech_2020_de_DE", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Mech_2020_en_US {
        get {
            return ResourceManager.GetString("ZALDELIX_Mech_2020_en_US", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Mech_2020_es_ES {
        get {
            return ResourceManager.GetString("ZALDELIX_Mech_2020_es_ES", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Mech_2020_fr_FR {
        get {
            return ResourceManager.GetString("ZALDELIX_Mech_2020_fr_FR", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Mech_2020_hu_HU {
        get {
            return ResourceManager.GetString("ZALDELIX_Mech_2020_hu_HU", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Mech_2020_it_IT {
        get {
            return ResourceManager.GetString("ZALDELIX_Mech_2020_it_IT", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Mech_2020_ja_JP {
        get {
            return ResourceManager.GetString("ZALDELIX_Mech_2020_ja_JP", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Mech_2020_ko_KR {
        get {
            return ResourceManager.GetString("ZALDELIX_Mech_2020_ko_KR", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Mech_2020_pl_PL {
        get {
            return ResourceManager.GetString("ZALDELIX_Mech_2020_pl_PL", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Mech_2020_pt_BR {
        get {
            return ResourceManager.GetString("ZALDELIX_Mech_2020_pt_BR", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Mech_2020_ru_RU {
        get {
            return ResourceManager.GetString("ZALDELIX_Mech_2020_ru_RU", resourceCulture);
        }
    }

    internal static string ZALDELIX_Mech_2020_tr_TR {
        get {
            return ResourceManager.GetString("ZALDELIX_Mech_2020_tr_TR", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Mech_2020_zh_CN {
        get {
            return ResourceManager.GetString("ZALDELIX_Mech_2020_zh_CN", resourceCulture);
        }
    }
    
    internal static string ZALDELIX_Mech_2020_zh_TW {
        get {
            return ResourceManager.GetString("ZALDELIX_Mech_2020_zh_TW", resourceCulture);
        }
    }
}
