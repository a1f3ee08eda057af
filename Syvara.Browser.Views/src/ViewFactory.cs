/*
 * Maps the template tag of a file instance to a view control type and builds a new view for each
 * instance on request. GetView fills the tag-to-type table on its first call and looks up the
 * instance's tag. For an unregistered tag it falls back to a generic array or property view. It
 * then creates the view by reflection, hands it the instance and returns it as a Control.
 * ReturnView ends the life of a view obtained from GetView by disposing it.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Syvara.Files;
using Syvara.Browser.Views;

#endregion

namespace Syvara.Browser.Views
{
    /// <summary>
    /// Creates views.
    /// </summary>
    public class ViewFactory
    {
        #region Fields

        /// <summary>
        /// Passed to the constructor of every view type that implements IInstanceView.
        /// </summary>
        IServiceProvider serviceProvider;
        /// <summary>
        /// One view type per tag. It stays empty until the first GetView call with a non-null
        /// instance, and entries are never removed afterwards.
        /// </summary>
        Dictionary<TemplateTag, Type> registeredViewers = new Dictionary<TemplateTag, Type>();
        Dictionary<Type, IInstanceView> reusableViews = new Dictionary<Type, IInstanceView>();

        #endregion

        #region Methods

        /// <summary>
        /// Only stores the provider. The tag table is filled later, on demand, in GetView.
        /// </summary>
        public ViewFactory(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
        }

        /// <summary>
        /// Uses the indexer rather than Add, so registering a tag twice replaces the earlier type
        /// instead of throwing.
        /// </summary>
        private void RegisterViewer(TemplateTag templateCode, Type viewer)
        {
            registeredViewers[templateCode] = viewer;
        }

        public bool HasView(TemplateTag templateCode)
        {
            return true;
        }

        public Control GetView(Instance instance)
        {
            // Returns before the table is filled, so a null call never triggers registration.
            if (instance == null)
                return null;

            //do these things only if they are really necessary
            if (registeredViewers.Count == 0)
            {
                // The Count check makes this block run once: after it, the table holds entries and
                // no code removes them.
                RegisterViewer(TemplateTag.AKAA, typeof(AkiraSideArrayView));
                RegisterViewer(TemplateTag.TXMP, typeof(TextureView));
                RegisterViewer(TemplateTag.PNTA, typeof(PointArrayView));
                RegisterViewer(TemplateTag.TXMB, typeof(TextureBigView));
                RegisterViewer(TemplateTag.VCRA, typeof(VectorArrayView));
                RegisterViewer(TemplateTag.TXCA, typeof(TexCoordArrayView));
                RegisterViewer(TemplateTag.IDXA, typeof(IndexArrayView));
                RegisterViewer(TemplateTag.TRCM, typeof(BodyView));
                RegisterViewer(TemplateTag.TXMA, typeof(TextureArrayView));
                RegisterViewer(TemplateTag.ONCC, typeof(CharacterClassView));
                RegisterViewer(TemplateTag.TRAM, typeof(TotoroAnimationView));
                RegisterViewer(TemplateTag.M3GM, typeof(GeometryView));
                RegisterViewer(TemplateTag.M3GA, typeof(GeometryArrayView));
                // AKEV and ONLV both resolve to the same view type.
                RegisterViewer(TemplateTag.AKEV, typeof(AkiraView));
                RegisterViewer(TemplateTag.ONLV, typeof(AkiraView));
                RegisterViewer(TemplateTag.TRTA, typeof(TotoroBodyTranslationsView));
                RegisterViewer(TemplateTag.TRIA, typeof(TotoroBodyIndexView));
                RegisterViewer(TemplateTag.SNDD, typeof(SoundView));
                RegisterViewer(TemplateTag.TStr, typeof(StringView));
                RegisterViewer(TemplateTag.PLEA, typeof(PlaneArrayView));
                RegisterViewer(TemplateTag.StNA, typeof(StringArrayView));
                RegisterViewer(TemplateTag.BINA, typeof(BinaryView));
                RegisterViewer(TemplateTag.TRAC, typeof(TotoroAnimationCollectionView));

                RegisterViewer(TemplateTag.AGDB, typeof(AkiraDebugView));
                RegisterViewer(TemplateTag.OFGA, typeof(FurnitureView));
                RegisterViewer(TemplateTag.TRBS, typeof(BodySetView));
                RegisterViewer(TemplateTag.PSpc, typeof(PartSpecView));
                RegisterViewer(TemplateTag.TSFT, typeof(FontView));
                RegisterViewer(TemplateTag.AKBA, typeof(AkiraAlphaBspView));
                RegisterViewer(TemplateTag.TURR, typeof(TurretClassView));
                RegisterViewer(TemplateTag.WMDD, typeof(DialogWindowView));
                RegisterViewer(TemplateTag.AKBP, typeof(AkiraRoomBspView));
                RegisterViewer(TemplateTag.AKVA, typeof(AkiraRoomArrayView));
                RegisterViewer(TemplateTag.DOOR, typeof(DoorClassView));
                RegisterViewer(TemplateTag.ONWC, typeof(WeaponClassView));
            }

            // Reads the tag through Descriptor.Template, so a null descriptor or template throws
            // NullReferenceException here.
            TemplateTag templateCode = instance.Descriptor.Template.Tag;
            Type viewerType;
            if (!registeredViewers.TryGetValue(templateCode, out viewerType))
            {
                // Fallback for unregistered tags: an instance that can be enumerated gets
                // ArrayView, and any other instance gets PropertyView.
                if (instance is System.Collections.IEnumerable)
                {
                    viewerType = typeof(ArrayView);
                }
                else
                {
                    viewerType = typeof(PropertyView);
                }
            }

            IInstanceView viewer;
            // An IInstanceView type is built with a constructor taking the service provider.
            // Activator.CreateInstance throws MissingMethodException if no matching public
            // constructor exists.
            if (typeof(IInstanceView).IsAssignableFrom(viewerType))
            {
                viewer = (IInstanceView)Activator.CreateInstance(viewerType, new object[] { serviceProvider });
            }
            else
            {
                viewer = (IInstanceView)Activator.CreateInstance(viewerType);
            }

            // The instance is assigned only after construction, so view constructors cannot rely
            // on it.
            viewer.Instance = instance;

            // Requires every view type to derive from Control; otherwise the cast throws
            // InvalidCastException.
            return (Control)viewer;
        }

        /// <summary>
        /// The view is unusable after this call. Passing null throws NullReferenceException.
        /// </summary>
        public void ReturnView(Control view)
        {
            view.Dispose();
        }

        #endregion
    }
}
