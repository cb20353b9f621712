/// <summary>
/// Names the data entry kinds; explicit values fix each integer, with None as zero.
/// </summary>
public enum BscDataType
{
	None = 0,
	Hit = 1,
	Sound = 2,
	SFX = 3,
	CameraShake = 4,
	CameraZoom = 5,
	Hold = 6,
	HoldEnd = 7,
}
