/*
 * One bank entry: its button type, a count and a price text.
 */
using StriveEnums;

public class BankStruct
{
    public BankButtonType m_type;
    public int m_num;
    public string m_price;
}
