/*
 * Fills eight rows of score, round and VM text from GameController's static arrays, then loads
 * TitleScene. Space triggers the load, and one_pass keeps a held key from loading it more than
 * once. When no game has started, the load also happens by itself after four seconds.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class HiscoreScene : MonoBehaviour
{
    public TextMeshProUGUI[] HI_SCORE=new TextMeshProUGUI[8];
    public TextMeshProUGUI[] ROUND=new TextMeshProUGUI[8];
    public TextMeshProUGUI[] VM=new TextMeshProUGUI[8];
    private bool one_pass;
    // Start is called before the first frame update
    void Start()
    {
        for (int i=0;i<8;i++){
            // Format "d6" pads with leading zeros to six digits, so 1230 shows as 001230.
            HI_SCORE[i].text=GameController.HI_SCORE[i].ToString("d6");
            ROUND[i].text=GameController.ROUND[i].ToString();
            VM[i].text=GameController.VM[i].ToString();
        }
        one_pass=true;
        if (!GameController.GAME_START){
          Invoke("RETURN_TITLE_SCENE",4);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if(Input.GetKey(KeyCode.Space) & one_pass){
           one_pass=false;
           SceneManager.LoadScene("TitleScene");
        }
    }
    private void RETURN_TITLE_SCENE(){
        SceneManager.LoadScene("TitleScene");
        
    }

}
