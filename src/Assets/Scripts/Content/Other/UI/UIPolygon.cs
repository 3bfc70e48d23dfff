/// <summary>
/// Add this script to a Unity UI (2D/3D, prefab or scene) and it will be drawn with the color you specify.
/// </summary>

using UnityEngine;


namespace UIPolygonLib 
{
	/// <summary>
	/// Fills the polygon given by Points, in local coordinates, with the graphic's color on a white
	/// texture.
	/// </summary>
	public class UIPolygon : UnityEngine.UI.MaskableGraphic 
	{
		public	Vector2[] Points;

		public override Texture mainTexture
		{
			get
			{
				return s_WhiteTexture;
			}
		}

		 protected override void OnPopulateMesh(UnityEngine.UI.VertexHelper vh)
		{
		 	vh.Clear ();
		
			// With fewer than 3 points, Triangulate returns nothing and no triangles are drawn.
			if (Points == null || Points.Length == 0)
				return; 
				
			int vert = 0;
			
			foreach (Vector2 point in Points) {
				vh.AddVert(point, color, Vector2.zero);
			}
			
			Triangulator tri = new Triangulator (Points);
			var indices = tri.Triangulate();

			for (int i = 0; i < indices.Length; i += 3) {
				vh.AddTriangle(vert + indices[i],vert + indices[i+1],vert + indices[i+2]);
			}
		
			vert += Points.Length;
		}
	}
}
