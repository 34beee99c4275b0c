/// <summary>
/// One message of the JieLi command link: its name and its arguments.
/// </summary>
public class JLMessage
{
    public string name;
    public string[] args;
}
