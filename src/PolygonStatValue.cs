// Missing game type, written from its callers: one axis of the spirit stats radar chart.
public struct PolygonStatValue
{
    public float min;
    public float max;
    public float value;
}
