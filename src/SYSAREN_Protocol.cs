/// <summary>
/// The SYSAREN control packet: HEAD, AIL, ELE, THR, RUDD, FLAG, CLOUDROT, isON, a checksum (the
/// XOR of the bytes between HEAD and it) and END.
/// </summary>
public class SYSAREN_Protocol
{
    private static SYSAREN_Protocol instance;

    public static SYSAREN_Protocol Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new SYSAREN_Protocol();
            }
            return instance;
        }
    }

    public byte HEAD = 0x66;
    public byte AIL = 0x80;
    public byte ELE = 0x80;
    public byte THR = 0x80;
    public byte RUDD = 0x80;
    public byte FLAG = 0;
    public int CLOUDROT = 0;
    // On until a controller says the controls are paused (the gimbal-less one never does).
    public bool isON = true;
    public byte END = 0x99;

    public byte[] data
    {
        get
        {
            byte[] bytes = new byte[] { HEAD, AIL, ELE, THR, RUDD, FLAG, (byte)CLOUDROT, (byte)(isON ? 1 : 0), 0, END };
            for (int i = 1; i < 8; i++)
            {
                bytes[8] ^= bytes[i];
            }
            return bytes;
        }
    }

    public override string ToString()
    {
        return "SYSAREN AIL " + AIL + " ELE " + ELE + " THR " + THR + " RUDD " + RUDD + " FLAG " + FLAG + " CLOUDROT " + CLOUDROT + " isON " + isON;
    }
}
