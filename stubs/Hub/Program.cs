// Stand-in for the hubs and their radio adapter, on the hub end of a socat pty pair: prints each
// line it gets, answers SCAN, CONNECT, INPUT and DISCONNECT as two hubs would, and sends each line
// typed on its standard input.
using System;
using System.IO;
using System.Threading;

var writer = new StreamWriter(new FileStream(args[0], FileMode.Open, FileAccess.Write)) { AutoFlush = true, NewLine = "\n" };
var reader = new StreamReader(new FileStream(args[0], FileMode.Open, FileAccess.Read));
var revision = 0;

new Thread(() =>
{
  for (string line; (line = Console.ReadLine()) != null;)
  {
    Send(line);
  }
}) { IsBackground = true }.Start();

for (string line; (line = reader.ReadLine()) != null;)
{
  Console.WriteLine("<- " + line);
  var fields = line.Split(' ');
  switch (fields[0])
  {
    case "SCAN":
      Send("DEVICE hub1 1 3 0 Hub One");
      Send("DEVICE hub2 1 3 0 Hub Two");
      break;
    case "CONNECT":
      var id = fields[1];
      Send($"CONNECTED {id} 1.0.0.0 1.0.0.0 1.0.0.0 QuareNex");
      // Port 1 holds a motor; port 2 a tilt sensor on hub1 and a motion sensor on hub2.
      Send($"ATTACHED {id} 1 0 1 1.0.0.0 1.0.0.0");
      Send($"ATTACHED {id} 2 1 {(id == "hub1" ? 2 : 3)} 1.0.0.0 1.0.0.0");
      // The internal IO: RGB light 50, piezo 51, voltage 52, current 53.
      for (var type = 4; type <= 7; type++)
      {
        Send($"ATTACHED {id} {46 + type} {46 + type} {type} 1.0.0.0 1.0.0.0");
      }
      break;
    case "INPUT":
      Send($"FORMAT {string.Join(' ', fields, 1, fields.Length - 1)} {++revision}");
      break;
    case "DISCONNECT":
      Send("DISCONNECTED " + fields[1]);
      break;
  }
}

void Send(string line)
{
  lock (writer)
  {
    writer.WriteLine(line);
  }
}
