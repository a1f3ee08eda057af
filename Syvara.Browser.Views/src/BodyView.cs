/*
 * Builds a posed skeleton for display. Each node of a body's tree becomes one loaded geometry, and
 * its transform is a fixed default rotation plus that node's translation. Local transforms are
 * then composed down the tree through child and sibling links, and every result is lifted on Y
 * afterward. BodySetView runs the same path on the last body of a set.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Syvara.Browser.Views.Xna;
using Syvara.Files;

namespace Syvara.Browser.Views
{
    class BodyView : ModelView
    {
        /// <summary>
        /// Per-node rotation angles in radians about X, Y and Z, indexed by tree node. LoadBody
        /// reads one entry per node, so the tree may not have more nodes than this table has
        /// entries.
        /// </summary>
        static readonly Vector3[] defaultPose = new[]
                                                    {         
                                                        new Vector3(0, 1.57079637050629f * 2, 1.57079637050629f), 
                                                        new Vector3(0, 1.57079637050629f * 2, 0), 
                                                        new Vector3(0, 0, 0), 
                                                        new Vector3(0, 0, 0), 
                                                        new Vector3(0, 1.57079637050629f * 2, 0), 
                                                        new Vector3(0, 0, 0), 
                                                        new Vector3(0, 0, 0), 
                                                        new Vector3(0, 0, 0), 
                                                        new Vector3(0, 0, 0), 
                                                        new Vector3(0, 0, 0), 
                                                        new Vector3(0, 0, 0), 

                                                        new Vector3(1.57079637050629f, 1.57079637050629f, 1.57079637050629f), 
                                                        new Vector3(0, 1.57079637050629f, 0), 
                                                        new Vector3(0, 0, 0), 
                                                        new Vector3(-1.57079637050629f, 0, 0), 
                                                        new Vector3(-1.57079637050629f, -1.57079637050629f, 1.57079637050629f), 
                                                        new Vector3(0, -1.57079637050629f, 0), 
                                                        new Vector3(0, 0, 0), 
                                                        new Vector3(1.57079637050629f, 0, 0), 
                                                    };

        public BodyView(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        protected override void LoadModel()
        {
            LoadBody((TRCMInstance)Instance);
        }

        /// <summary>
        /// Returns an empty list when geometry or translations is null. Otherwise it returns one
        /// Geometry per tree node, in tree order, each with a single transform.
        /// </summary>
        protected List<Geometry> LoadBody(TRCMInstance trcm)
        {
            var bones = new List<Geometry>();

            var geometry = trcm.Geometry;
            var translations = trcm.Translations;
            var tria = trcm.Tree;

            if (geometry == null || translations == null) 
                return bones;

            for (int i = 0; i < tria.Count; i++)
            {
                var m3gm = LoadGeometry(geometry[i]);
                // The rotations are multiplied onto the identity in X, Y, Z order. The resulting
                // matrix has no translation, so the += below sets it to the node's offset.
                var quat = Quaternion.Identity;
                quat *= Quaternion.CreateFromAxisAngle(Vector3.UnitX, defaultPose[i].X);
                quat *= Quaternion.CreateFromAxisAngle(Vector3.UnitY, defaultPose[i].Y);
                quat *= Quaternion.CreateFromAxisAngle(Vector3.UnitZ, defaultPose[i].Z);
                var transform = Matrix.CreateFromQuaternion(quat);
                transform.Translation += translations[i];
                m3gm.Transforms = new[] { transform };
                bones.Add(m3gm);
            }
            // Runs after every node has its local transform and before the lift below. Lifting
            // first would feed the offset through each parent into its children.
            UpdateChildTransforms(bones, tria, 0);

            for (int i = 0; i < tria.Count; i++)
            {
                bones[i].Transforms[0].Translation += new Vector3(0, 9.5f, 0);
            }

            return bones;
        }

        /// <summary>
        /// Visits nodes in index order and post-multiplies each child's transform by its parent's.
        /// A child gets its full ancestor chain only if its parent's index is lower than its own,
        /// so that the parent was already composed. A child index of 0 ends the sibling walk, so
        /// node 0 is never treated as a child.
        /// </summary>
        protected static void UpdateChildTransforms(List<Geometry> bones, TRIAInstance tria, int transformIndex)
        {
            for (int i = 0; i < tria.Count; i++)
            {
                for (int ci = tria[i].Child; ci != 0; ci = tria[ci].Sibling)
                {
                    bones[ci].Transforms[transformIndex] *= bones[i].Transforms[transformIndex];
                }
            }
        }
    }

    class BodySetView : BodyView
    {
        public BodySetView(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        protected override void LoadModel()
        {
            var trbs = (TRBSInstance)Instance;
            if (trbs == null)
                return;

            // Only the last body of the set is shown.
            var trcm = trbs[trbs.Count - 1];
            LoadBody(trcm);
        }
    }
}
