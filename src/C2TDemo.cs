/*
 * Loads an optional CSV asset into the input field at start; Generate turns non-empty input text
 * into table code named SampleTable and shows it in the output field.
 */
using UnityEngine;
using UnityEngine.UI;

public class C2TDemo : MonoBehaviour
{

    public TextAsset csv;
    public InputField input;
    public Text output;

    public void Start()
    {
        input.text = "";
        output.text = "";

        if (csv != null)
        {
            input.text = csv.text;
        }
    }

    public void Generate()
    {
        if (string.IsNullOrEmpty(input.text))
        {
            return;
        }

        string tableCode = TableCodeGen.Generate(input.text, "SampleTable");

        output.text = tableCode;
    }

}
