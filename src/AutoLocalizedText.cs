/*
 * Re-applies the sibling LocalizedText each time the global language-changed event fires,
 * listening from Start until the object is destroyed.
 */
using UnityEngine;

[RequireComponent(typeof(LocalizedText))]
public class AutoLocalizedText : MonoBehaviour {
	
    private void Start () {
        Reg.OnLanguageChanged.AddListener(OnLanguageChanged);
    }
    
    private void OnDestroy() {
        Reg.OnLanguageChanged.RemoveListener(OnLanguageChanged);
    }

    private void OnLanguageChanged() {
    	this.GetComponent<LocalizedText>().SetLocalizedText();
    }
}
