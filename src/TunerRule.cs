/// <summary>
/// Value holder for one tuner entry: a position, a name, a target frequency with its minimum and
/// maximum, a cursor step and a resource name, each filled by the constructor.
/// </summary>
public struct TunerRule
{
    public int pos;
    public string name;

    public float fre;
    public float minFre;
    public float maxFre;
    public float cursorStep;
    public string resName;

    public TunerRule(int pos, string name, float fre, float min, float max, float step,string res)
    {
        this.pos = pos;
        this.name = name;
        this.fre = fre;
        this.minFre = min;
        this.maxFre = max;
        this.cursorStep = step;
        this.resName = res;
    }
}
