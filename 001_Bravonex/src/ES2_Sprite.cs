/*
 * Serializes a Sprite as texture, rect, normalized pivot, pixels per unit and name; Read rebuilds
 * it with Sprite.Create from values in that same order, so Write and Read must change together.
 */
using UnityEngine;

[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
public sealed class ES2_Sprite : ES2Type
{
    public ES2_Sprite() : base(typeof(Sprite))
    {
        key = 31;
    }

	public override void Write(object data, ES2Writer writer)
    {
		Sprite sprite = (Sprite)data;
		writer.Write(sprite.texture);
		writer.Write(sprite.rect);
		float x,y;
		// Turns the bounds' offset into a 0-to-1 pivot: a centre at 0 gives 0.5, and a centre
		// equal to the extent gives 0.
		x = -sprite.bounds.center.x / sprite.bounds.extents.x / 2f + 0.5f;
		y = -sprite.bounds.center.y / sprite.bounds.extents.y / 2f + 0.5f;
		writer.Write(new Vector2(x, y));
		// Pixels per unit: a texture rect 100 pixels wide spanning 1 unit gives 100.
		writer.Write(sprite.textureRect.width / sprite.bounds.size.x);
		writer.Write(sprite.name);
	}

    public override object Read(ES2Reader reader)
    {
		Sprite c = Sprite.Create (
			reader.Read<Texture2D>(),
			reader.Read<Rect>(),
			reader.Read<Vector2>(),
			reader.Read<float>());
		c.name = reader.Read<string>();
		return c;
	}
}
