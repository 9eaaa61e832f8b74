using System;
using System.IO;
using UnityEngine;

// The save folder (Application.persistentDataPath) is the optional first argument.
string saveFolder = args.Length > 0 ? args[0] : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "hill-driving");
Host.Start(saveFolder);
for (string line; !Engine.quit && (line = Console.ReadLine()) != null;) Console.Write(Host.Run(line));
