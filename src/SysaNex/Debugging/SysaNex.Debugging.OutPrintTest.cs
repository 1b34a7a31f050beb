/*
 * Component holding a serialized message and colour, with no behaviour.
 */
using UnityEngine;

namespace SysaNex.Debugging
{
	public class OutPrintTest : MonoBehaviour
	{
		[SerializeField] private string m_Message = "Hello Sailor!";
		[SerializeField] private Color m_Col = Color.white;
	}
}
