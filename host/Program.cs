using System;

// The start: builds the scene, then carries out one typed command a line until quit or the end.
var scene = Scene.Build();
Console.WriteLine(scene.Screen());
string line;
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
    Console.WriteLine(scene.Run(line));
