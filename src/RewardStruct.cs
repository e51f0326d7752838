/// <summary>
/// Pairs an amount with a MoneyTypes value, cast from the given int without range checking; both
/// are read-only after construction.
/// </summary>
public class RewardStruct
{
    private int _value;
    private MoneyTypes _type = MoneyTypes.None;

    public RewardStruct(int money, int val)
    {
        _type = (MoneyTypes)money;
        _value = val;
    }

    public MoneyTypes Type
    {
        get
        {
            return _type;
        }
    }

    public int Value
    {
        get
        {
            return _value;
        }
    }
}
