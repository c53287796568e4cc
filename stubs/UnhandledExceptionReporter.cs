// Plain stand-in for the maker's crash-report service (Nonlinear.CustomerService.Reporting): it
// writes the program's name and the exception to standard error and sends nothing anywhere.
namespace Nonlinear.CustomerService.Reporting
{
    using System;

    public class UnhandledExceptionReporter
    {
        readonly string applicationName;

        public UnhandledExceptionReporter(string applicationName)
        {
            this.applicationName = applicationName;
        }

        public void Start()
        {
            AppDomain.CurrentDomain.UnhandledException += (sender, e) => Console.Error.WriteLine("{0}: unhandled exception: {1}", applicationName, e.ExceptionObject);
        }
    }
}
