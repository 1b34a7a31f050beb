/// <summary>
/// Close runs the close button's onClick listeners as though clicked.
/// </summary>
public class ClosablePanel : UnityEngine.MonoBehaviour
{
	public UnityEngine.UI.Button _closeButton;

	public void Close()
	{
		UnityEngine.Events.UnityEvent onClick = _closeButton.onClick;
		onClick.Invoke();
	}
}
