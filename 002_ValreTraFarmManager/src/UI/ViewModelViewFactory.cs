/*
 * View factory variant whose concrete view type names end in Model, so interface "ICropView" maps
 * to "CropViewModel".
 */
using ValreTra.FarmManager.Infrastructure;

namespace ValreTra.FarmManager.UI
{
	public class ViewModelViewFactory : ViewFactory
	{
		public ViewModelViewFactory(IContainer container)
			: base(container)
		{
		}
		
		protected override string[] ModifyTypeNameParts(string[] typeNameParts)
		{
			typeNameParts[typeNameParts.Length-1] = typeNameParts[typeNameParts.Length-1].Substring(1) + "Model";
			
			return typeNameParts;
		}
	}
}
