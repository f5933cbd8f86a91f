/*
 * Switches the drawing in and out of a display mode that draws entities in color index 252. The
 * command registers one PlaneOverrule against every Entity class, sets the global overruling
 * switch and regenerates, so every entity is redrawn through WorldDraw. WorldDraw hides one custom
 * type, draws some types as recolored clones, reduces solids to outlines and otherwise draws the
 * original with the trait color set. A flag kept between calls lets a polyline drawn right after a
 * TCH_MODI keep its own look.
 */
using System;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;



namespace NetQuotation
{
    class PlaneOverrule : DrawableOverrule
    {
        /// <summary>
        /// Shared across WorldDraw calls on the one instance: set when a TCH_MODI is drawn, cleared
        /// by the next entity that reaches the recolor branch, so it only describes the entity
        /// drawn just before.
        /// </summary>
        bool bTchModi = false;
        public override bool WorldDraw(Drawable drawable, WorldDraw wd)
        {
            Entity entity = (Entity)drawable;
            bool drawOriginal = true;
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            try
            {
                // While dragging, every branch is skipped and drawOriginal stays true, so dragged
                // entities keep their normal look.
                if (!doc.Editor.IsDragging)
                {
                    string eName = entity.GetRXClass().DxfName;
                    ObjectId objectId = entity.ObjectId;
                    if (string.Equals(eName, "TCH_DBHEQUIPMENT", StringComparison.OrdinalIgnoreCase))
                    {
                        // Nothing at all is drawn for this type while the mode is on.
                        drawOriginal = false;
                    }
                    else
                    {
                        // A polyline with a null ObjectId, so not in the database, that comes
                        // right after a TCH_MODI keeps its own colors: this empty branch leaves
                        // drawOriginal true, the trait color unset and bTchModi still set.
                        if (string.Equals(eName, "LWPOLYLINE", StringComparison.OrdinalIgnoreCase) && objectId.IsNull && bTchModi)
                        {
                        }
                        else
                        {
                            if (string.Equals(eName, "TCH_MODI", StringComparison.OrdinalIgnoreCase))
                            {
                                bTchModi = true;
                            }
                            else
                            {
                                bTchModi = false;
                            }

                            // This trait color applies to the Solid outline and to the base draw
                            // at the end; the clones below carry their own ColorIndex instead.
                            wd.SubEntityTraits.Color = 252;
                            if (entity is MLeader)
                            {
                                drawOriginal = false;
                                // Leader lines carry their own colors, so each is set to the
                                // clone's color; only the clone is changed, never the drawn
                                // entity.
                                using (MLeader mLeader = (MLeader)entity.Clone())
                                {
                                    mLeader.ColorIndex = 252;
                                    for (int i = mLeader.LeaderLineCount - 1; 0 <= i; i--)
                                        mLeader.SetLeaderLineColor(i, mLeader.Color);
                                    base.WorldDraw(mLeader, wd);
                                    // Returning true with drawOriginal false means the original entity is
                                    // not drawn a second time by the base call below.
                                    return true;
                                }
                            }
                            else
                            {
                                if (entity is MText || entity is Hatch || entity is Leader || entity is Region)
                                {
                                    drawOriginal = false;
                                    // Drawn from a recolored clone rather than through the trait
                                    // color; the clone is disposed when the using block ends.
                                    using (Entity clone = (Entity)entity.Clone())
                                    {
                                        clone.ColorIndex = 252;

                                        // A Leader's line color comes from its dimension color
                                        // override, so that is set as well.
                                        if (clone is Leader)
                                        {
                                            ((Leader)clone).Dimclrd = clone.Color;
                                        }

                                        base.WorldDraw(clone, wd);
                                        return true;
                                    }
                                }
                                else
                                {
                                    if (entity is Solid)
                                    {
                                        drawOriginal = false;
                                        Solid solid = (Solid)entity;
                                        // Solid corners are stored crosswise, so joining 0,1,3,2
                                        // traces the boundary with no diagonal, and no fill is
                                        // drawn. For a square stored as 0 bottom-left, 1
                                        // bottom-right, 2 top-left, 3 top-right, this gives BL-BR,
                                        // BR-TR, TR-TL, TL-BL.
                                        Point3d pt1 = solid.GetPointAt(0);
                                        Point3d pt2 = solid.GetPointAt(1);
                                        Point3d pt3 = solid.GetPointAt(3);
                                        Point3d pt4 = solid.GetPointAt(2);
                                        wd.Geometry.WorldLine(pt1, pt2);
                                        wd.Geometry.WorldLine(pt2, pt3);
                                        wd.Geometry.WorldLine(pt3, pt4);
                                        wd.Geometry.WorldLine(pt4, pt1);
                                    }
                                }
                            }
                        }
                    }
                }
                if (drawOriginal)
                {
                    base.WorldDraw(drawable, wd);
                }
            }
            catch (Autodesk.AutoCAD.Runtime.Exception)
            {
            }

            // Only AutoCAD runtime exceptions are caught; if one is thrown before a draw call, the
            // entity shows nothing on this pass.
            return true;
        }
    }
    public class NCommandTest
    {
        /// <summary>
        /// Non-null exactly while the mode is on, which is how the command tells which way to
        /// toggle.
        /// </summary>
        static PlaneOverrule overrule = null;
        [CommandMethod("changeDisplayMode")]
        public static void TestOverrideToDifferentPlane()
        {
            if (overrule == null)
            {
                overrule = new PlaneOverrule();
                Overrule.AddOverrule(RXObject.GetClass(typeof(Entity)), overrule, false);
            }
            else
            {
                Overrule.RemoveOverrule(RXObject.GetClass(typeof(Entity)), overrule);
                // Disposed after removal, so the next switch-on creates a fresh instance with
                // bTchModi false.
                overrule.Dispose();
                overrule = null;
            }
            // Overruling is a global switch shared with every other overrule; it is set rather than
            // toggled, so that grey mode draws even when something else has enabled it first.
            Overrule.Overruling = overrule != null;
            // Regenerates so existing entities are redrawn under the new setting at once.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.Regen();
        }
    }
}
