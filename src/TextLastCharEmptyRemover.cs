/*
 * Each time the object is enabled, removes one trailing space from the UILabel on the same object.
 * Only a single space goes, so a title ending in two spaces keeps one.
 */
using UnityEngine;

public class TextLastCharEmptyRemover : MonoBehaviour {

	private UILabel m_label;

    public UILabel label
    {
        get { return m_label; }
    }

    void Awake()
    {
		m_label = transform.GetComponent<UILabel>();
    }

    void OnEnable()
	{	
		updateLastCharEmptyRemoving();
	}

    void Start()
    {
	}

    void updateLastCharEmptyRemoving()
    {
		if(m_label.text.Length > 0 && m_label.text[m_label.text.Length-1]==' ') {
			m_label.text = m_label.text.Substring(0, m_label.text.Length -1);
		}
	}

}
