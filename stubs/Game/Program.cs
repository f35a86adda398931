// The stand-in game's start: dotnet run --project stubs/Game -- --bepinex DIR --player NAME --id N [--admin]
using StandInGame;

string Option(string name, string fallback) => args.SkipWhile(a => a != name).Skip(1).FirstOrDefault() ?? fallback;

Host.Start(Option("--bepinex", "BepInEx"), Option("--player", "Player"), long.Parse(Option("--id", "1")), args.Contains("--admin"));
while (Console.ReadLine() is { } line)
{
    Console.WriteLine("> " + line);
    Host.Run(line);
}
