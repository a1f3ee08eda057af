/*
 * Shows the entries of an AKAAInstance as grid rows of position, BnvIndex and QuadIndex. The
 * values are copied into Wrapper objects, whose public properties ArrayView turns into columns.
 */
using System;
using Syvara.Files;

namespace Syvara.Browser.Views
{
	internal class AkiraSideArrayView : ArrayView
	{	
		public AkiraSideArrayView(IServiceProvider serviceProvider) : base(serviceProvider)
		{
		}
		
		class Wrapper
		{
			private int index;
			public int Index { get { return index; } set { index = value; } }
			
			private int bnvIndex;
			public int BnvIndex { get { return bnvIndex; } set { bnvIndex = value; } }
			 
			private int quadIndex;
			public int QuadIndex { get { return quadIndex; } set { quadIndex = value; } }
		}
		
		protected override void OnInstanceChanged(EventArgs e) 
		{
			// The base handler is not called, so the instance itself is never bound. Only the
			// wrapper rows, or null, reach DataSource.
			if (Instance == null) {
				this.DataSource = null;
				return;
			}
			AKAAInstance instance = (AKAAInstance)Instance;
			Wrapper[] data = new Wrapper[instance.Count];
			for (int i = 0; i < data.Length; i++) {
				data[i] = new Wrapper();
				data[i].Index = i;
				data[i].BnvIndex = instance[i].BnvIndex;
				data[i].QuadIndex = instance[i].QuadIndex;
			}
			this.DataSource = data;
			return;
		}
	}
}
