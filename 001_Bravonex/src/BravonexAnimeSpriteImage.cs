/*
 * Plays a looping sprite animation: Create asks an asset factory for the frames, and once they
 * load shows the first frame and signals that the image is ready; Update then advances frames as
 * time passes.
 */
using UnityEngine;
using Bravonex;
using Bravonex.Lib.Asset;

/// <summary>
/// An image that loops through sprite frames, each shown for its own duration in seconds.
/// </summary>
[RequireComponent(typeof(BravonexTransitionSprite))]
public class BravonexAnimeSpriteImage : BravonexImage, IImageController, Prefabable
{
	public ObjectModel.AnimeSprite model;

	AssetInstance<Sprite[]> instance;
	Sprite[] frames;
	float[] durations;
	int frame;
	float elapsed;

	public void Create(AssetFactory<Sprite[]> factory, float[] durationsSec)
	{
		durations = durationsSec;
		instance = factory.Create();
		instance.AddLoadCallback(sprites =>
		{
			if (this != null)
			{
				frames = sprites;
				frame = 0;
				elapsed = 0f;
				GetComponent<BravonexTransitionSprite>().Sprite = frames[0];
			}
			imageReady.Call();
		});
	}

	void Update()
	{
		if (frames == null || frames.Length == 0) return;
		elapsed += Time.deltaTime;
		// Several frames can pass in one update; durations 0.1 and 0.1 with 0.25 elapsed move two
		// frames, leaving 0.05. A duration of zero or less stops advancing there. durations needs
		// an entry for each frame.
		while (elapsed >= durations[frame] && durations[frame] > 0f)
		{
			elapsed -= durations[frame];
			frame = (frame + 1) % frames.Length;
			GetComponent<BravonexTransitionSprite>().Sprite = frames[frame];
		}
	}

	public void OnCreate()
	{
		gameObject.layer = ImageManager.ImageLayer;
	}
}
