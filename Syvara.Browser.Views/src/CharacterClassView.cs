/*
 * Shows a character class by loading the last body in its body set and pairing mesh n with texture
 * n from its texture array. The texture array is kept in a field so that UnloadContent can release
 * every texture it loaded.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Syvara.Files;
using Syvara.Browser.Framework;
using Syvara.Browser.Views.Xna;

namespace Syvara.Browser.Views
{
	class CharacterClassView : BodyView
	{
		public CharacterClassView(IServiceProvider serviceProvider)
			: base(serviceProvider)
		{
		}

		protected override void LoadModel()
		{
			LoadCharacter((ONCCInstance)Instance);
		}

		TRMAInstance trma;

		protected List<Geometry> LoadCharacter(ONCCInstance oncc)
		{
			TRBSInstance trbs = oncc.BodySet;
			if (trbs == null)
			{
				// A class without a body set shows nothing and leaves the texture field unchanged.
				return new List<Geometry>();
			}

			List<Geometry> meshes = LoadBody(trbs[trbs.Count - 1]);

			trma = oncc.Textures;
			if (trma != null)
			{
				for (int n = 0; n < meshes.Count; ++n)
				{
					// Textures are matched to meshes by index, and a null slot leaves that mesh
					// untextured.
					TXMPInstance txmp = trma[n];
					if (txmp != null)
					{
						meshes[n].Texture = txmp.Load(GraphicsDevice);
						if (txmp.EnvironmentMap != null)
						{
							meshes[n].EnvTexture = txmp.EnvironmentMap.Texture;
						}
					}
				}
			}

			return meshes;
		}

		protected override void UnloadContent()
		{
			base.UnloadContent();

			if (trma != null)
			{
				foreach (TXMPInstance inst in trma)
				{
					if (inst != null)
					{
						inst.Unload();
					}
				}
				// Cleared so that a second unload does not release the same textures again.
				trma = null;
			}
		}
	}
}
