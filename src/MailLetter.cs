/*
 * Serializable letter entry linking an author string, its UI button, title and author text fields,
 * and ExcelElement entries for its title and content.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

[Serializable]
public struct MailLetter {
	public string Author;

	public Button      ButtonReference;
	public TMP_Text    TitleTMP;
	public TMP_Text    AuthorTMP;
    
	/// <summary>
	/// Space(10) adds a gap in the inspector before the two ExcelElement fields.
	/// </summary>
	[Space(10)] public ExcelElement TitleElement;
	public             ExcelElement ContentElement;
}
