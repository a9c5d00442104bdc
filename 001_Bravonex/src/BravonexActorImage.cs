/// <summary>
/// A character image (the "single" image kind): one sprite, like the generic image.
/// </summary>
public class BravonexActorImage : BravonexGenericImage
{
}
