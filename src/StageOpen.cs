/// <summary>
/// Pairs a stage-open type with a string ID.
/// </summary>
public class StageOpen
{
    public StageOpen(STAGE_OPEN_TYPE type, string id)
    {
        Type = type;
        ID = id;
    }

    public STAGE_OPEN_TYPE Type { get; set; }
    
    public string ID { get; set; }
}
