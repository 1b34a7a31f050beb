/*
 * Holds the credit and native-name texts that TranslatorsCredits fills in.
 */
using TMPro;
using UnityEngine;

public class CreditElement : MonoBehaviour
{
	public TMP_Text _credit;

	public TMP_Text _native;
}
