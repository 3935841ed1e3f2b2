using System;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using Zenranix.Modeler.Utility;

namespace Zenranix.CommandLine.Shared
{
    /// <summary>
    /// Starts a command-line program: every [Service] class of the program's assembly and of the
    /// Modeler is registered under the interfaces it implements, then T is resolved and run.
    /// </summary>
    static class ProgramHelper
    {
        public static int InitializeAndRun<T>([NotNull] Func<T, int> run)
        {
            ServiceCollection services = new ServiceCollection();
            foreach (Type type in typeof(T).Assembly.GetTypes().Concat(typeof(ServiceAttribute).Assembly.GetTypes()))
            {
                if (!type.IsDefined(typeof(ServiceAttribute), false))
                {
                    continue;
                }
                foreach (Type serviceInterface in type.GetInterfaces())
                {
                    services.AddSingleton(serviceInterface, type);
                }
            }
            using (ServiceProvider serviceProvider = services.BuildServiceProvider())
            {
                return run(serviceProvider.GetRequiredService<T>());
            }
        }
    }
}
