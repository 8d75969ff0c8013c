/*
 * Keeps the first SoundsManager as a static instance and destroys later duplicates. UISoundButton
 * adds a listener to its Button so that each click plays the shared button sound.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class SoundsManager : MonoBehaviour 
{
	public static SoundsManager instance;

	public AudioSource ButtonSoundSource;

	void Awake()
	{
		if (instance == null)
			instance = this;
		else Destroy(gameObject);
	}

	public void PlayButtonSound()
	{
		ButtonSoundSource.Play();
	}
}
[RequireComponent(typeof(Button))]
public class UISoundButton : MonoBehaviour
{
    void Awake()
    {
		GetComponent<Button>().onClick.AddListener(delegate { SoundsManager.instance.PlayButtonSound(); });
	}
}
