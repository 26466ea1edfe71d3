// The start: the lobby as host, then a frame for each line of standard input.
Game.Start();
for (string line; (line = System.Console.ReadLine()) != null;)
    Game.Run(line);
