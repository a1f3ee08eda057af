/*
 * Shows an animation instance by posing a character model with it and drawing its hit and reach
 * data over the model. LoadModel finds a character: first by name in the animation's file, then by
 * variant, then any ONCC instance, then other .dat files in the game data folder. It loads that
 * character's bones and bakes one matrix per bone per frame. ComputeFrameTransforms builds local
 * rotations, lets BodyView.UpdateChildTransforms apply the bone hierarchy, then adds a root
 * offset. Once bones exist, OnDraw calls DrawExtent for the current frame to overlay bounding,
 * hitbox, position and extent geometry.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Syvara.Browser.Views.Xna;
using Syvara.Files;
using System;
using System.Collections.Generic;
using System.IO;

namespace Syvara.Browser.Views
{
    class TotoroAnimationView : CharacterClassView
    {
        /// <summary>
        /// Character bones, each with a Transforms array holding one matrix per animation frame;
        /// stays null when no character is found, which turns off the overlay.
        /// </summary>
        List<Geometry> bones;
        
        public TotoroAnimationView(IServiceProvider serviceProvider)
           : base(serviceProvider)
        {
        }

        protected override void LoadContent()
        {
            base.LoadContent();
        }
        
        protected override void LoadModel()
        {
            // The cast throws if Instance is some other type; a null Instance gives null and
            // nothing is loaded.
            var tram = (TRAMInstance)Instance;
            if (tram == null)
                return;

            var oncc = tram.File.GetInstance<ONCCInstance>("konoko_generic");
            if (oncc == null)
            {
                // konoko_generic not in DAT file, let's take the first available agent model
                var konokos = tram.File.GetDescriptors(TemplateTag.ONCC);
                // Takes the first ONCC descriptor whose variant is named Konoko; resetting to null
                // after each miss keeps a non-matching instance from leaking out of the loop.
                foreach (var descriptor in konokos)
                {
                    oncc = (ONCCInstance)descriptor.Instance;
                    if (oncc != null && oncc.Variant.VariantName == "Konoko")
                        break;
                    oncc = null;
                }
                // Falls back to the first ONCC descriptor whatever its variant; its Instance may
                // still be null.
                if (oncc == null && konokos.Count > 0)
                    oncc = (ONCCInstance)konokos[0].Instance;

                // Still nothing found? Let's chack other DAT files then
                if (oncc == null)
                {
                    // Each .dat file in the game data folder is opened in turn until one holds an
                    // instance named konoko_generic.
                    var paths = Directory.EnumerateFiles(tram.File.FileManager.GameDataFolder, "*.dat");
                    foreach (var path in paths)
                    {
                        var instance_file = tram.File.FileManager.OpenFile(path);
                        oncc = instance_file.GetInstance<ONCCInstance>("konoko_generic");
                        if (oncc != null)
                            break;
                    }
                }
            }
            // Without a character, bones stays null and nothing is posed or overlaid.
            if (oncc == null)
                return;

            bones = LoadCharacter(oncc);

            // Compute per-frame transform matrices
            ComputeFrameTransforms(tram, oncc.BodySet[0], bones);
        }
        
        void ComputeFrameTransforms(TRAMInstance tram, TRCMInstance trcm, List<Geometry> bones)
        {
            var translations = trcm.Translations;
            var tria= trcm.Tree;

            TRAMInstance static_tram = null;
            // Animations flagged NonStatic are layered over the first frame of KONCOMidle1 when
            // that instance exists in the same file; otherwise they take the plain path below.
            if ((tram.Flags & TRAMFlags.NonStatic) != 0)
            {
                const string idle_tram_name = "KONCOMidle1";
                static_tram = tram.File.GetInstance<TRAMInstance>(idle_tram_name);
            }

            // Initialize frame transform matrices array
            foreach (var geometry in bones)
            {
                // Sized to the animation's frame count, so every frame index from 0 to FrameCount
                // - 1 has a slot.
                geometry.Transforms = new Matrix[tram.FrameCount];
            }

            float dx = 0.0f;
            float dy = 0.0f;
            for (int i = 0; i < tram.FrameCount; i++)
            {
                // Bones, tree entries and per-frame rotations are all indexed by the same bone
                // number, so bones needs at least tria.Count entries.
                for (int x = 0; x < tria.Count; x++) 
                {
                    var geom = bones[x];
                    Matrix transform;
                    if (static_tram != null)
                    {
                        // Bit x of the part masks belongs to bone x: UsedParts combines the idle
                        // rotation with the animation's, ReplacedParts takes the animation's
                        // alone, and any other bone keeps the idle pose.
                        var flag = (TRAMBoneFlags)(1 << x);
                        if ((tram.UsedParts & flag) != 0)
                            transform = Matrix.CreateFromQuaternion(static_tram.Rotations[0][x] * tram.Rotations[i][x]);
                        else if ((tram.ReplacedParts & flag) != 0)
                            transform = Matrix.CreateFromQuaternion(tram.Rotations[i][x]);
                        else
                            transform = Matrix.CreateFromQuaternion(static_tram.Rotations[0][x]);
                    }
                    else
                    {
                        transform = Matrix.CreateFromQuaternion(tram.Rotations[i][x]);
                    }
                    // The bone's fixed offset from the body set is added after the rotation,
                    // giving a local transform before the hierarchy pass.
                    transform.Translation += translations[x];
                    geom.Transforms[i] = transform;
                }

                // repair the transformation matrices according to the hierarchy
                BodyView.UpdateChildTransforms(bones, tria, i);

                // apply root translation to all bones
                for (int x = 0; x < tria.Count; x++)
                {
                    Vector3 xlate;
                    // Height defaults to 6 when Heights is null; layered animations stay at the
                    // origin horizontally and use the idle's first height.
                    if (static_tram != null)
                        xlate = new Vector3(0.0f, (static_tram.Heights != null ? static_tram.Heights[0] : 6), 0.0f);
                    else
                        xlate = new Vector3(dx, (tram.Heights != null ? tram.Heights[i] : 6), dy);
                    bones[x].Transforms[i].Translation += xlate;
                }

                // Velocities build up the offset for later frames, and the 2D velocity's Y drives
                // world Z; with velocities (1,0) then (2,0.5), frames 0, 1 and 2 sit at X,Z of
                // (0,0), (1,0) and (3,0.5).
                if (static_tram == null)
                {
                    dx += tram.Velocities[i].X;
                    dy += tram.Velocities[i].Y;
                }
            }

            // Matches the length of every Transforms array filled above.
            FrameCount = tram.FrameCount;
        }
        
        void DrawExtent(int frame, TRAMInstance tram)
        {
            // Starts with Min and Max at zero; while Max is still zero the box counts as empty, so
            // the first bone's box replaces it and later ones are merged in.
            BoundingBox extents = new BoundingBox();
            effect.CurrentTechnique = effect.PositionTechnique;
            effect.World = Matrix.Identity;
            effect.CurrentTechnique.Passes[0].Apply();

            foreach (var geom in bones)
            {
                var points = new Vector3[geom.Source.Points.Count];
                // Moves the bone's points into world space for this frame.
                Vector3.Transform(geom.Source.Points, ref geom.Transforms[frame], points);

                var bbox = geom.Source.Points.BoundingBox;
                bbox = BoundingBox.CreateFromPoints(points);
                if (extents.Max == Vector3.Zero)
                    extents = bbox;
                else
                    extents = BoundingBox.CreateMerged(extents, bbox);

                var bsphere = BoundingSphere.CreateFromPoints(points);

                if (tram.Attacks != null)
                {
                    foreach (var attack in tram.Attacks)
                    {
                        // Attack frame windows include both ends, and the attack's Bones mask is
                        // tested with the bone's list position as the bit index.
                        if (attack.Start <= frame && frame <= attack.End &&
                            ((attack.Bones & (TRAMBoneFlags)(1 << bones.IndexOf(geom))) != 0))
                        {
                            // Hitbox built from the untransformed bone geometry
                            var hitbox = BoundingBox.CreateFromPoints(geom.Source.Points);
                            effect.Color = Color.Purple;
                            // Scales by the hitbox size, moves to its minimum corner, then applies
                            // the bone's frame transform.
                            effect.World = Matrix.CreateScale(hitbox.Max - hitbox.Min) * Matrix.CreateTranslation(hitbox.Min) * geom.Transforms[frame];
                            effect.CurrentTechnique.Passes[0].Apply();
                            DrawWireframeBox();

                            // Draw lines from the character origin to each hitbox corner projected onto the ground
                            var corners = hitbox.GetCorners();
                            // Transforms the corners in place into world space, so the ground
                            // lines below use an identity world.
                            Vector3.Transform(corners, ref geom.Transforms[frame], corners);
                            effect.World = Matrix.Identity;
                            effect.CurrentTechnique.Passes[0].Apply();
                            foreach (var corner in corners)
                                device.DrawUserPrimitives(PrimitiveType.LineList, new[] { Vector3.Zero, new Vector3(corner.X, 0.0f, corner.Z) }, 0, 1, positionDeclaration);
                        }
                    }
                }
            }

            // Aqua box around the merged extents of all bones for this frame.
            DrawWireframeBox(extents.Min, extents.Max - extents.Min, Color.Aqua);
            
            if (tram.Positions == null)
                return;
            
            // Sized for the 72 endpoints of the 36 radial lines below; the same buffer is reused
            // for the position line and the extent quad.
            var vertices = new Vector3[74];
            var position = tram.Positions[frame];

            if (position != null)
            {
                var height = position.Height;
                var yoffset = position.YOffset;
                // Root bone translation minus this frame's height, so Y is measured from the
                // ground.
                var xyz = bones[0].Transforms[frame].Translation;
                xyz.Y -= tram.Heights != null ? tram.Heights[frame] : 6;
                // Vertical line rising Height from YOffset above that Y, at the position's X and
                // Z; the += works because a new array's entries start at zero.
                vertices[0].Y = yoffset + xyz.Y;
                vertices[1].Y = yoffset + xyz.Y + height;
                vertices[0].X += position.X;
                vertices[1].X += position.X;
                vertices[0].Z += position.Z;
                vertices[1].Z += position.Z;

                effect.CurrentTechnique = effect.PositionTechnique;
                effect.World = Matrix.Identity;
                effect.Color = Color.Yellow;
                effect.CurrentTechnique.Passes[0].Apply();
                device.DrawUserPrimitives(PrimitiveType.LineList, vertices, 0, 1, positionDeclaration);
            }

            // Draw the attack extent
            var extent_info = tram.ExtentInfo;
            if (extent_info == null)
                return;

            // Draw the extent shape (36 radial lines)
            var extent = Array.Find(extent_info.Extents, x => x.Frame == frame);

            effect.CurrentTechnique = effect.PositionTechnique;
            effect.World = Matrix.Identity;
            effect.CurrentTechnique.Passes[0].Apply();

            // Thirty-six gray lines at 10-degree steps around the up axis, each as long as its
            // Lengths entry; for i = 9 the line points 90 degrees round from +Z.
            for (int i=0; i<36; i++)
            {
                var rotation = Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.ToRadians(i * 10));
                vertices[i*2] = Vector3.Zero;
                vertices[i*2+1] = Vector3.Transform(Vector3.UnitZ, rotation) * extent_info.Lengths[i];
            }

            effect.Color = Color.Gray;
            effect.CurrentTechnique.Passes[0].Apply();
            device.DrawUserPrimitives(PrimitiveType.LineList, vertices, 0, 36, positionDeclaration);

            if (extent != null)
            {
                // Draw the attack spheroid segment
                var rotation = Quaternion.CreateFromAxisAngle(Vector3.Up, extent.Angle);
                // Far edge lies Length along extent.Angle, which is passed straight in as radians,
                // from the position's X and Z on the ground.
                var pos2 = new Vector3(position.X, 0, position.Z) + Vector3.Transform(Vector3.UnitZ, rotation) * extent.Length;
                // Written as near-bottom, near-top, far-bottom, far-top so the two-triangle strip
                // forms one quad spanning MinY to MaxY.
                vertices[0] = new Vector3(position.X, extent.MinY, position.Z);
                vertices[1] = new Vector3(position.X, extent.MaxY, position.Z);
                vertices[3] = new Vector3(pos2.X, extent.MaxY, pos2.Z);
                vertices[2] = new Vector3(pos2.X, extent.MinY, pos2.Z);

                effect.Color = Color.Red * 0.25f;
                effect.CurrentTechnique.Passes[0].Apply();
                // Culling is off so the translucent quad shows from both sides.
                device.RasterizerState = RasterizerState.CullNone;
                device.BlendState = BlendState.AlphaBlend;
                device.DrawUserPrimitives(PrimitiveType.TriangleStrip, vertices, 0, 2, positionDeclaration);
            }
        }

        protected override void OnDraw()
        {
            base.OnDraw();

            // Draws only after LoadModel has set bones.
            if (bones != null)
                DrawExtent(Frame, (TRAMInstance)Instance);
        }
    }
}
