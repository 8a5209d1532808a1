// The start: a listen host named from the arguments; each line on standard input goes to the host
// console, and end of input disconnects the server.
using System;

HostScene _scene = HostScene.Build(args.Length > 0 ? args[0] : "Server");
_scene.Start_Host();

string _line;
while ((_line = Console.ReadLine()) != null) _scene.Type_ConsoleLine(_line);

HostConsole._current.Init_ServerDisconnect();
HostScene.Run_Frames(1);
