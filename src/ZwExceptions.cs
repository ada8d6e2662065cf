/*
 * Defines exceptions that each pass a message as the third argument to ZwException, with two empty
 * leading strings and FaultLevel.Fatal; some build that message from parameters.
 */
using ZwBase;

namespace WelroVex;

public class ApplicationConfigException(string desc) : ZwException("", "", desc, FaultLevel.Fatal) { }

/// <summary>
/// advice is the format string, and appName fills both {0} and {1}: "{0} is open; close {1}" with
/// "X" gives "X is open; close X".
/// </summary>
public class ApplicationIsRunningException(string appName, string advice)
    : ZwException("", "", string.Format(advice, appName, appName), FaultLevel.Fatal) { }

/// <summary>
/// productName is inserted twice into the fixed message.
/// </summary>
public class MissingApplicationInstallPathException(string productName)
    : ZwException("", "", string.Format("cannot find the install path of {0} or {1} is not installed", productName, productName), FaultLevel.Fatal) { }

public class ApplicationRuntimeError(string desc) : ZwException("", "", desc, FaultLevel.Fatal) { }

public class NoEarlierVersionFound()
    : ZwException("", "", "no earlier version of the product is installed, nothing to migrate", FaultLevel.Fatal) { }

public class ZCSSyncSwitchIsOffException()
    : ZwException("", "", "custom settings synchronization is switched off", FaultLevel.Fatal) { }

public class ZwCADMustHaveBeenRunAtLeastOnce(string productName)
    : ZwException("", "", string.Format("{0} must have been run at least once", productName), FaultLevel.Fatal) { }
