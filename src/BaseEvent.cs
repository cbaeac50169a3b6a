/// <summary>
/// Base quest event holding an id and value from SetValue; Run defaults to Finish, which calls the
/// quest manager's RunEvent to continue.
/// </summary>
public abstract class BaseEvent
{
    protected int m_id;
    protected int m_value;

    public BaseEvent()
    {
        Init();
    }

    public virtual void Init() { }

    public virtual void Run()
    {
        Finish();
    }

    public virtual void Finish()
    {
        Renmeto.ASingleton<QuestManager>.Instance.RunEvent();
    }

    public void SetValue(int id = 0, int value = 0)
    {
        this.m_id = id;
        this.m_value = value;
    }
}
