using ZwBase;

namespace WelroVex;

public class ApplicationConfigException(string desc) : ZwException("", "", desc, FaultLevel.Fatal) { }

public class ApplicationIsRunningException(string appName, string advice)
    : ZwException("", "", string.Format(advice, appName, appName), FaultLevel.Fatal) { }

public class MissingApplicationInstallPathException(string productName)
    : ZwException("", "", string.Format("cannot find the install path of {0} or {1} is not installed", productName, productName), FaultLevel.Fatal) { }
