/// <summary>
/// Holds a single untyped value, set at construction or later.
/// </summary>
class ValueObject
{
    public object val;

    public ValueObject()
    {
    }

    public ValueObject(object aVal)
    {
        this.val = aVal;
    }
}
