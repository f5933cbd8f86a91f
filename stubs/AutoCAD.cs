// A stand-in for AutoCAD's .NET API, not AutoCAD: what the plug-in calls, and what a host needs to draw.
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.Runtime
{
    public class CommandMethodAttribute(string globalName) : Attribute
    {
        public string GlobalName = globalName;
    }

    public class Exception : System.Exception;

    public record RXClass(Type Type, string DxfName);

    public class RXObject : IDisposable
    {
        public static RXClass GetClass(Type type) => new RXClass(type, null);
        public virtual object Clone() => MemberwiseClone();
        public void Dispose()
        {
        }
    }

    public class Overrule : RXObject
    {
        public static bool Overruling;
        internal static readonly List<(RXClass Class, Overrule Overrule)> Registered = new();
        /// <summary>
        /// addAtLast is ignored here, so each overrule is appended; AutoCAD uses it to put the
        /// overrule at the end or the front of the class's chain.
        /// </summary>
        public static void AddOverrule(RXClass rxClass, Overrule overrule, bool addAtLast) => Registered.Add((rxClass, overrule));
        public static void RemoveOverrule(RXClass rxClass, Overrule overrule) => Registered.Remove((rxClass, overrule));
    }
}

namespace Autodesk.AutoCAD.Colors
{
    public record Color(short ColorIndex);
}

namespace Autodesk.AutoCAD.Geometry
{
    public record struct Point3d(double X, double Y, double Z)
    {
        public override string ToString() => $"({X},{Y},{Z})";
    }
}

namespace Autodesk.AutoCAD.GraphicsInterface
{
    public abstract class Drawable : RXObject
    {
        public abstract void WorldDraw(WorldDraw wd);
    }

    public class DrawableOverrule : Overrule
    {
        public virtual bool WorldDraw(Drawable drawable, WorldDraw wd)
        {
            drawable.WorldDraw(wd);
            return true;
        }
    }

    public class SubEntityTraits
    {
        public short Color;
    }

    public class WorldGeometry(SubEntityTraits traits)
    {
        internal string Strokes = "";
        public void WorldLine(Point3d from, Point3d to) => Stroke("", from, to);
        internal void Stroke(string kind, params Point3d[] points) => Strokes += $" {kind}{traits.Color} {string.Join("-", points)}";
    }

    public class WorldDraw
    {
        public SubEntityTraits SubEntityTraits = new();
        public WorldGeometry Geometry;
        public WorldDraw() => Geometry = new WorldGeometry(SubEntityTraits);
    }
}

namespace Autodesk.AutoCAD.DatabaseServices
{
    public record struct ObjectId(long Handle)
    {
        public static ObjectId Null => default;
        public bool IsNull => Handle == 0;
    }

    // A new entity is in the database; a transient one is given ObjectId.Null.
    public class Entity(string dxfName, params Point3d[] points) : Drawable
    {
        static long lastHandle;
        public string DxfName = dxfName;
        public Point3d[] Points = points;
        public ObjectId ObjectId = new ObjectId(++lastHandle);
        public short ColorIndex;
        public Color Color => new Color(ColorIndex);
        public RXClass GetRXClass() => new RXClass(GetType(), DxfName);
        public override void WorldDraw(WorldDraw wd)
        {
            for (int i = 1; i < Points.Length; i++)
                wd.Geometry.WorldLine(Points[i - 1], Points[i]);
        }
    }

    public class MText(params Point3d[] points) : Entity("MTEXT", points);

    public class Hatch(params Point3d[] points) : Entity("HATCH", points);

    public class Region(params Point3d[] points) : Entity("REGION", points);

    public class Leader(params Point3d[] points) : Entity("LEADER", points)
    {
        public Color Dimclrd;
        public override void WorldDraw(WorldDraw wd)
        {
            wd.SubEntityTraits.Color = Dimclrd.ColorIndex;
            base.WorldDraw(wd);
        }
    }

    // Leader line i runs from point i to i + 1; immutable colours stay a clone's own.
    public class MLeader(params Point3d[] points) : Entity("MULTILEADER", points)
    {
        public ImmutableArray<Color> LeaderLineColors;
        public int LeaderLineCount => LeaderLineColors.Length;
        public void SetLeaderLineColor(int index, Color color) => LeaderLineColors = LeaderLineColors.SetItem(index, color);
        public override void WorldDraw(WorldDraw wd)
        {
            for (int i = 0; i < LeaderLineCount; i++)
            {
                wd.SubEntityTraits.Color = LeaderLineColors[i].ColorIndex;
                wd.Geometry.WorldLine(Points[i], Points[i + 1]);
            }
        }
    }

    public class Solid(params Point3d[] points) : Entity("SOLID", points)
    {
        public Point3d GetPointAt(int index) => Points[index];
        public override void WorldDraw(WorldDraw wd) => wd.Geometry.Stroke("fill ", Points);
    }
}

namespace Autodesk.AutoCAD.EditorInput
{
    public class Editor(Document document)
    {
        public bool IsDragging;

        /// <summary>
        /// This stub only turns each entity into one text line of its DXF name and strokes, where
        /// AutoCAD redraws the drawing on screen.
        /// </summary>
        public void Regen() => document.Screen = document.Entities.ConvertAll(entity =>
        {
            var wd = new WorldDraw();
            wd.SubEntityTraits.Color = entity.ColorIndex;
            // Only the first registered overrule whose type matches is used and nothing chains on
            // to others, while AutoCAD runs every overrule registered for the class in turn.
            var overrule = Overrule.Registered.Find(r => r.Class.Type.IsInstanceOfType(entity)).Overrule as DrawableOverrule;
            if (Overrule.Overruling && overrule != null)
                overrule.WorldDraw(entity, wd);
            else
                entity.WorldDraw(wd);
            return entity.DxfName + ":" + wd.Geometry.Strokes;
        });
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    public class Document
    {
        public Editor Editor;
        public List<Entity> Entities = new();
        public List<string> Screen;
        public Document() => Editor = new Editor(this);
    }

    public class DocumentCollection
    {
        public Document MdiActiveDocument = new();
    }
}

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static class Application
    {
        public static DocumentCollection DocumentManager = new();
    }
}
