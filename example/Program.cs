// The start: builds scene 0 and prints the screen line after each typed command.
using System;

Scenes.Load(0);
Console.WriteLine(Scenes.Screen());
// Runs until standard input ends, when ReadLine gives null.
for (string line; (line = Console.ReadLine()) != null;) {
    Console.WriteLine(Scenes.Command(line));
}
