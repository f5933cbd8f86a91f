/*
 * Checks the grey display mode that NetQuotation's TestOverrideToDifferentPlane switches on and
 * off: Toggle runs it twice on a fresh set of entities and keeps the screen after each run. The
 * first screen should draw entities in colour 252, apart from the cases the tests name, and the
 * second should show each entity's own drawing again. All tests share the static active document
 * and the static Overruling and IsDragging flags.
 */
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using NetQuotation;
using Xunit;

public class GreyModeTests
{
    static readonly Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
    static readonly Point3d A = new(0, 0, 0), B = new(1, 0, 0), C = new(0, 1, 0), D = new(1, 1, 0);
    const string AB = " (0,0,0)-(1,0,0)";

    // Runs changeDisplayMode twice and returns the screens in grey mode and after it.
    static (List<string> Grey, List<string> Own) Toggle(params Entity[] entities)
    {
        doc.Entities = new List<Entity>(entities);
        NCommandTest.TestOverrideToDifferentPlane();
        // This reference keeps the grey screen because Regen assigns doc.Screen a new list rather
        // than refilling the old one.
        List<string> grey = doc.Screen;
        NCommandTest.TestOverrideToDifferentPlane();
        return (grey, doc.Screen);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void CommandTurnsGreyModeOnThenOff(bool overrulingAlreadyOn)
    {
        // Starting with overruling either on or off shows the command does not depend on that
        // prior state.
        Overrule.Overruling = overrulingAlreadyOn;
        var (grey, own) = Toggle(new Entity("LINE", A, B) { ColorIndex = 1 });
        Assert.Equal(["LINE: 252" + AB], grey);
        Assert.Equal(["LINE: 1" + AB], own);
    }

    [Fact]
    public void ClonesDrawGreyAndLeaveTheDrawingUntouched()
    {
        var (grey, own) = Toggle(new MText(A, B), new Hatch(A, B), new Region(A, B),
            new Leader(A, B) { Dimclrd = new(2) }, new MLeader(A, B, C) { LeaderLineColors = [new(3), new(4)] });
        Assert.Equal(["MTEXT: 252" + AB, "HATCH: 252" + AB, "REGION: 252" + AB, "LEADER: 252" + AB, "MULTILEADER: 252" + AB + " 252 (1,0,0)-(0,1,0)"], grey);
        Assert.Equal(["MTEXT: 0" + AB, "HATCH: 0" + AB, "REGION: 0" + AB, "LEADER: 2" + AB, "MULTILEADER: 3" + AB + " 4 (1,0,0)-(0,1,0)"], own);
    }

    [Fact]
    public void SolidDrawsItsFourEdgesWithoutFill()
    {
        // Corners A, B, C, D give the outline A-B-D-C, (0,0) to (1,0) to (1,1) to (0,1) and back,
        // so the third and fourth points are taken in swapped order.
        Assert.Equal(["SOLID: 252" + AB + " 252 (1,0,0)-(1,1,0) 252 (1,1,0)-(0,1,0) 252 (0,1,0)-(0,0,0)"], Toggle(new Solid(A, B, C, D)).Grey);
    }

    [Fact]
    public void EquipmentIsHiddenAndOnlyTransientPolylineAfterModiKeepsItsColour()
    {
        var (grey, _) = Toggle(new Entity("TCH_DBHEQUIPMENT", A, B), new Entity("TCH_MODI", A, B), new Entity("LWPOLYLINE", A, B) { ObjectId = ObjectId.Null },
            new Entity("LWPOLYLINE", A, B), new Entity("LWPOLYLINE", A, B) { ObjectId = ObjectId.Null });
        Assert.Equal(["TCH_DBHEQUIPMENT:", "TCH_MODI: 252" + AB, "LWPOLYLINE: 0" + AB, "LWPOLYLINE: 252" + AB, "LWPOLYLINE: 252" + AB], grey);
    }

    [Fact]
    public void DraggingDrawsAsWithGreyModeOff()
    {
        doc.Editor.IsDragging = true;
        var (grey, _) = Toggle(new Solid(A, B, C, D));
        doc.Editor.IsDragging = false;
        Assert.Equal(["SOLID: fill 0 (0,0,0)-(1,0,0)-(0,1,0)-(1,1,0)"], grey);
    }
}
