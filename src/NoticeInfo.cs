/// <summary>
/// One notice of the information screen: an operator notice (subject, body, new flag) or a
/// friend's request (the friend and the kind of request). m_RequestType names the request's image
/// under image/Info/.
/// </summary>
public class NoticeInfo
{
	public static readonly string NOTICE_BATTLE = "Tex_Battle";
	public static readonly string NOTICE_REQUEST = "Tex_Request";

	public string m_Id;
	public string m_Subject;
	public string m_Body;
	public bool m_isNew;
	public bool m_isReceived;
	public FriendListInfo m_FriendData;
	public string m_RequestType;

	/// <summary>
	/// A notice whose body is a web address is shown in the web view instead of the text dialog.
	/// </summary>
	public bool IsTypeWebview()
	{
		return m_Body != null && (m_Body.StartsWith("http://") || m_Body.StartsWith("https://"));
	}
}
