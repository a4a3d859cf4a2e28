/*
 * Fills one history row's three text fields from a saved HistoryData, showing the score to at most
 * two decimals.
 */
using UnityEngine;
using UnityEngine.UI;

public class HistoryObject : MonoBehaviour
{
	public Text name1;
	public Text name2;
	public Text result;

	public void SetData(HistoryData data)
	{
		name1.text = data.n1;
		name2.text = data.n2;
		result.text = data.result.ToString ("##.##");
	}
}
