// The device stand-in: starts the app as a phone would and shows it as text. Each command typed
// on standard input is carried out, and the screen is printed again once the app is idle.
// Settings: --data <folder> (the phone's storage; default: jallavio-device in the temp folder),
// --fresh (start with empty storage), --language <culture> (the phone's language, e.g. de-DE).
using System;
using System.IO;

namespace Phone
{
    static class Program
    {
        static int Main(string[] args)
        {
            string data = Path.Combine(Path.GetTempPath(), "jallavio-device");
            string language = null;
            bool fresh = false;
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--data": data = args[++i]; break;
                    case "--language": language = args[++i]; break;
                    case "--fresh": fresh = true; break;
                    default:
                        Console.Error.WriteLine("usage: Device [--data <folder>] [--fresh] [--language <culture>]");
                        return 2;
                }
            }

            // The app writes its own messages to the console, which on a phone is the log.
            var screen = Console.Out;
            if (fresh && Directory.Exists(data))
                Directory.Delete(data, true);
            Directory.CreateDirectory(data);
            var log = new StreamWriter(Path.Combine(data, "logcat.txt"), append: true) { AutoFlush = true };
            Console.SetOut(log);
            Console.SetError(log);

            var phone = Phone.Start(data, language);
            screen.WriteLine(phone.Screen());
            screen.Write("> ");
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                if (line.Trim() == "quit")
                    break;
                screen.WriteLine(phone.Do(line));
                screen.Write("> ");
            }
            phone.Quit();
            return 0;
        }
    }
}
