// Stand-in for Supersonic's error (SupersonicError): a code and its description.
public class SupersonicError
{
    private readonly int m_Code;
    private readonly string m_Description;

    public SupersonicError(int code, string description)
    {
        m_Code = code;
        m_Description = description;
    }

    public int getCode()
    {
        return m_Code;
    }

    public string getDescription()
    {
        return m_Description;
    }
}
