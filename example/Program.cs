// Does AutoCAD's part: opens a drawing, runs typed commands and prints what was drawn.
using System;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

// Each entity gets its own colour index so a recoloured one stands out; both LWPOLYLINE entries
// are transient, and only the second follows TCH_MODI.
Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
Point3d P(double x, double y) => new Point3d(x, y, 0);
doc.Entities.AddRange(
[
    new Entity("LINE", P(0, 0), P(10, 0)) { ColorIndex = 1 },
    new Entity("LWPOLYLINE", P(0, 1), P(10, 1)) { ColorIndex = 2, ObjectId = ObjectId.Null },
    new MText(P(0, 2), P(4, 2)) { ColorIndex = 3 },
    new Hatch(P(0, 3), P(4, 3), P(4, 5)) { ColorIndex = 4 },
    new Region(P(5, 3), P(9, 3), P(9, 5)) { ColorIndex = 5 },
    new Leader(P(0, 6), P(2, 7)) { ColorIndex = 6, Dimclrd = new(7) },
    new MLeader(P(4, 6), P(5, 7), P(6, 6)) { ColorIndex = 8, LeaderLineColors = [new(9), new(10)] },
    new Solid(P(0, 8), P(2, 8), P(0, 9), P(2, 9)) { ColorIndex = 11 },
    new Entity("TCH_DBHEQUIPMENT", P(4, 8), P(6, 8)) { ColorIndex = 12 },
    new Entity("TCH_MODI", P(0, 10), P(2, 10)) { ColorIndex = 13 },
    new Entity("LWPOLYLINE", P(0, 11), P(2, 11)) { ColorIndex = 14, ObjectId = ObjectId.Null },
]);
void Show() => Console.WriteLine(string.Join(Environment.NewLine, doc.Screen));
// Regen fills doc.Screen, which is null until then, so it must run before the first Show.
doc.Editor.Regen();
Show();

// Public methods of NetQuotation's public types that carry CommandMethodAttribute are keyed by
// global name, ignoring case; a repeated name makes ToDictionary throw.
var commands = Assembly.Load("NetQuotation").GetExportedTypes().SelectMany(t => t.GetMethods())
    .Where(m => m.IsDefined(typeof(CommandMethodAttribute)))
    .ToDictionary(m => m.GetCustomAttribute<CommandMethodAttribute>().GlobalName, StringComparer.OrdinalIgnoreCase);
Console.Write("Command: ");
for (string name; (name = Console.ReadLine()) != null; Console.Write("Command: "))
{
    // MOVE is not a plug-in command: it only redraws once with IsDragging set, to show what the
    // entities draw while dragged, then clears the flag.
    if (string.Equals(name, "MOVE", StringComparison.OrdinalIgnoreCase))
    {
        doc.Editor.IsDragging = true;
        doc.Editor.Regen();
        Show();
        doc.Editor.IsDragging = false;
    }
    else if (commands.TryGetValue(name, out MethodInfo command))
    {
        // Commands are called with no target and no arguments, so only static parameterless
        // methods can run.
        command.Invoke(null, null);
        Show();
    }
    else
    {
        Console.WriteLine($"Unknown command \"{name}\".");
    }
}
