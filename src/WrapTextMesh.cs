/*
 * Word-wraps a TextMesh's text. The marker "$NL$" splits the text into pieces; each piece is split
 * on whitespace (or into single characters when the language is Chinese) and rejoined with spaces,
 * and a newline is inserted where a line would exceed maxLineChars. When the language is Arabic,
 * the lines of each piece are reversed. The UpdateText overloads set the color and text and then
 * rewrap, and Awake wraps the text already present.
 */
using System;
using System.Text.RegularExpressions;

using UnityEngine;

[ExecuteInEditMode]
public class WrapTextMesh : MonoBehaviour
{
    TextMesh textObject;

    public int maxLineChars = 35;

    public Color color
    {
        // With no TextMesh, the getter returns Color.clear and the setter does nothing.
        get { return textObject == null ? Color.clear : textObject.color; }
        set { if (textObject != null) textObject.color = value; }
    }

    void Awake()
    {
        textObject = GetComponent<TextMesh>();
        if (textObject == null)
        {
            DestroyImmediate(this);
            return;
        }

        UpdateText();

        // For German, the character size is reduced unless the object is named "explain", compared
        // in any letter case.
        if (Registry.applicationLanguage == SystemLanguage.German && name.ToLower() != "explain")
        {
            textObject.characterSize = 0.82f;
        }
    }

    public void UpdateText(string newText, Color newColor)
    {
        color = newColor;
        UpdateText(newText);
    }

    public void UpdateText(string newText)
    {
        textObject.text = newText;
        UpdateText();
    }

    public void UpdateText()
    {
        // Empty pieces are dropped, so "$NL$$NL$" produces a single break rather than a blank
        // line.
        string[] rows = textObject.text.Split(new string[] { "$NL$" }, StringSplitOptions.RemoveEmptyEntries);

        for (int i = 0; i < rows.Length; i++)
        {
            UpdateRow(ref rows[i]);
        }

        textObject.text = string.Join("\n", rows);
    }

    private void UpdateRow(ref string row)
    {        
        var currentRowChars = 0;

        string[] parts;

        if (Registry.applicationLanguage == SystemLanguage.Chinese)
        {
            // Every character counts as a word, so each one adds its own length plus one separator
            // to the line count.
            char[] chars = row.ToCharArray();

            parts = new string[chars.Length];
            for (int j = 0; j < chars.Length; j++)
                parts[j] = string.Empty + chars[j];

        }
        else
            parts = Regex.Split(row, @"[\s]+");

        for (int j = 0; j < parts.Length; j++)
        {
            var part = parts[j].Trim();

            // first is always inserted to prevent a leading line break
            if (j == 0)
            {
                row = parts[0];
                continue;
            }

            // Example with a limit of 35: a line at 30 characters plus a 5-character word gives
            // 36, so the word starts a new line and the count restarts at 5.
            currentRowChars += part.Length + 1;

            if (currentRowChars <= maxLineChars)
                row += " " + part;
            else
            {
                currentRowChars = part.Length;
                row += "\n" + part;
            }

        }

        if (Registry.applicationLanguage == SystemLanguage.Arabic)
        {
            var rr = row.Split('\n');
            Array.Reverse(rr);
            row = string.Join("\n", rr);
        }
    }

}
