public class GalleryConcept : Model
{
    public string Id;
    public string ImageId;
    public string EventId;
    public bool Unlocked;
    public int Year;
    public string Color;
    public int Column;
    public int Row;
}
