/*
 * Place lays out this object's child sprites left to right in rows. Each child goes half the
 * previous width, half its own width and gapSize past the previous child. When it would reach
 * lineWidth, the row moves up by the tallest sprite of the row plus gapSize. Every child is read
 * through its SpriteRenderer's sprite.
 */
using UnityEngine;

public class PlaceItemsRoom : MonoBehaviour
{
	[InspectorButton("Place")]
	public bool place;
	public float gapSize = 0;
	public float lineWidth;

	Vector2 lastPos;
	float lastWidth;
	float curLineHeight;
	float maxHeightInLine;

	int objectCounts;

	void Place()
	{
		Debug.Log("placed");
		lastPos = new Vector2(0, 0);
		lastWidth = 0;
		curLineHeight = gapSize;
		maxHeightInLine = 0;
		objectCounts = 0;

		foreach(Transform item in this.gameObject.transform)
		{
			objectCounts++;
			Debug.Log(item.gameObject.name + " is " + objectCounts);
			var itemRenderer = item.GetComponent<SpriteRenderer>();
			var sizePicture = (Vector2)itemRenderer.sprite.bounds.size;
			var pivotPictureX = itemRenderer.sprite.pivot.y / itemRenderer.sprite.pixelsPerUnit;

			// Example: previous child at x 1.5 with width 1, new sprite width 2 and gap 0.5 give x
			// = 1.5 + 0.5 + 1 + 0.5 = 3.5.
			var pos = new Vector2(lastPos.x + lastWidth / 2f + sizePicture.x / 2f + gapSize, curLineHeight + pivotPictureX);

			if(pos.x + sizePicture.x / 2f + gapSize >= lineWidth)
			{
				curLineHeight += maxHeightInLine + gapSize;
				Debug.Log("curLineHeight = " + curLineHeight);
				pos = new Vector2(sizePicture.x / 2f + gapSize, curLineHeight + pivotPictureX);
				maxHeightInLine = sizePicture.y;
			}

			if(sizePicture.y > maxHeightInLine)
			{
				maxHeightInLine = sizePicture.y;
			}

			item.position = pos; 
			lastPos = item.position;
			lastWidth = sizePicture.x;
		}
		
	}
}
