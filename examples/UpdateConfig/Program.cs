/*
 * Loads each provider type named on the command line from the assembly that defines the provider
 * contract and creates all of them before the file is read. It then passes the configuration text
 * through the providers in argument order, and each provider that reports a change hands its
 * updated text to the next one. The file is rewritten only if at least one provider changed it.
 * The program exits with 1 on a usage or type error and with 0 otherwise.
 */
using System;
using System.IO;

namespace Sage.Desktop
{
    /// <summary>
    /// Stands in for the installer that loads the providers: runs the named
    /// configuration update providers, in order, over a configuration file.
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            // At least the file path and one provider name are needed.
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: UpdateConfig <config.xml> <Provider> [<Provider>...]");
                return 1;
            }

            // create every provider before the file is touched
            IConfigUpdateProvider[] providers = new IConfigUpdateProvider[args.Length - 1];
            for (int i = 1; i < args.Length; i++)
            {
                // Names are looked up only in the contract's assembly, with the contract's
                // namespace put in front, so a bare class name is enough.
                Type type = typeof(IConfigUpdateProvider).Assembly.GetType("Sage.Desktop." + args[i]);
                // This rejects unknown names, the interface itself and types that don't implement
                // it, before the file is read, so a bad name leaves the file untouched.
                if (type == null || type.IsInterface || !typeof(IConfigUpdateProvider).IsAssignableFrom(type))
                {
                    Console.Error.WriteLine("{0} is not a configuration update provider.", args[i]);
                    return 1;
                }
                providers[i - 1] = (IConfigUpdateProvider)Activator.CreateInstance(type);
            }

            string config = File.ReadAllText(args[0]);
            bool changed = false;
            for (int i = 0; i < providers.Length; i++)
            {
                // A provider that returns false leaves config as it was, so the next provider sees
                // the previous text.
                if (providers[i].Update(config))
                {
                    config = providers[i].UpdatedConfig;
                    changed = true;
                    // args is one ahead of providers because args[0] holds the file path.
                    Console.WriteLine("{0}: updated", args[i + 1]);
                }
                else
                {
                    Console.WriteLine("{0}: no changes", args[i + 1]);
                }
            }

            // If no provider reported a change, the file is not written at all.
            if (changed)
            {
                File.WriteAllText(args[0], config);
            }
            return 0;
        }
    }
}
