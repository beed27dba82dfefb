/*
 * Shows the ending screen: fills the score texts from GameController's static fields, plays the
 * ending clip if sound is on and spawns a turned character; Space then loads the high-score scene
 * a second later.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class EndingScene : MonoBehaviour
{
	public GameObject PAC;
	private bool SOUND_SW;
	private bool one_pass;
	public TextMeshProUGUI t_SCORE, t_HISCORE;
	public AudioClip END2;
	private AudioSource audioSource;

	// Use this for initialization
	void Start()
	{
		audioSource = GetComponent<AudioSource>();
		audioSource.volume = 0.3f;

		// "SOUND_SW", "SCORE", "HISCORE"をロード
		SOUND_SW = GameController.SOUND_SWITCH;

		// "D6" pads to six digits, so 1230 shows as 001230.
		t_SCORE.text = GameController.UP1_SCORE.ToString("D6");
		t_HISCORE.text = GameController.HI_SCORE[0].ToString("D6");
		one_pass = true;

		if (SOUND_SW)
		{
			audioSource.PlayOneShot(END2);
		}

		Instantiate(PAC, new Vector3(0, -0.4f, -6), Quaternion.identity).transform.rotation = Quaternion.Euler(0, 90, 0);
	}

    // Update is called once per frame
    void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape)) { Application.Quit(); }   // ESCキーで終了

		// GetKey stays true while Space is held, so one_pass stops the scene change being
		// scheduled again every frame.
		if (Input.GetKey(KeyCode.Space) && one_pass) // Spaceキーでハイスコア画面に切り替え
		{
			one_pass = false;
			if (SOUND_SW)
			{
				audioSource.Stop();
			}
			Invoke("ENDING2", 1f);
		}
		
	}

	private void ENDING2()
	{
		SceneManager.LoadScene("HiScoreScene");
	}
}
