/// <summary>Published through MessageBroker when a display setting changes: sender names it, body holds the value.</summary>
public class SettingChangeMessage
{
    public string sender;
    public int body;
}
