/// <summary>
/// The camera edge or corner a CameraAnchoredObject is placed at.
/// </summary>
public enum CameraAnchorPoint
{
    Center,
    Bottom,
    BottomLeft,
    Left,
    TopLeft,
    Top,
    TopRight,
    Right,
    BottomRight
}
