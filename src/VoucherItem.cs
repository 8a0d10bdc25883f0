/// <summary>
/// Holds a voucher code given at construction, in a public field.
/// </summary>
public class VoucherItem
{
    public string code;

    public VoucherItem(string code)
    {
        this.code = code;
    }
}
