/*
 * Runs the title screen as panel steps counted by TitleSceneNo. The first Space press opens a
 * view-select panel, where the arrow keys pick one of three view points. The second Space press
 * starts a running and jumping animation, and STAGE1 loads four seconds later. Start loads the
 * sound and hi-speed settings and eight score rows from PlayerPrefs into GameController. The
 * option panel edits those values and writes them back when it closes. On the first panel the 3D
 * title spins now and then, and the second finished spin opens the hi-score scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using System;

public class TitleScene : MonoBehaviour
{

    public GameObject PAC;
    public GameObject[] MONSTERp = new GameObject[4];
    private GameObject MON_EYE;

    private GameObject[] MONSTER = new GameObject[4];
    private GameObject PACMAN;

    private Vector3[] MON_POS=new Vector3[4];
    public GameObject BLOCK;
    public GameObject TITLE;
    private GameObject TITLE3D;
    /// <summary>
    /// Heights read by MOVE_PACMAN through JUMP_CNT; the 72 entries cover indices 0 to 71, after
    /// which it wraps.
    /// </summary>
    private float[] Y_JUMP={0f,0.12f,0.23f,0.35f,0.47f,0.58f,0.69f,0.8f,0.91f,1.01f,1.11f,1.21f,1.3f,1.38f,1.47f,1.54f,1.62f,1.68f,1.74f,1.8f,1.85f,1.89f,1.92f,1.95f,1.97f,1.99f,2f,2f,1.99f,1.98f,1.96f,1.94f,1.9f,1.86f,1.82f,1.77f,1.71f,1.64f,1.57f,1.5f,1.42f,1.33f,1.24f,1.15f,1.05f,0.95f,0.84f,0.74f,0.63f,0.51f,0.4f,0.28f,0.17f,0f,0.12f,0.24f,0.34f,0.42f,0.47f,0.5f,0.49f,0.45f,0.39f,0.3f,0.19f,0f,0.12f,0.21f,0.25f,0.23f,0.15f,0f};
    private double _time;
    /// <summary>
    /// Blink period in seconds for mess; the message shows during the second half of each period.
    /// </summary>
    [SerializeField] private float _cycle = 1.0f;
    private bool SOUND_SW;
    private bool one_pass;
    //パネル切り替え
    public GameObject PANEL1;
    public GameObject PANEL2;
    public GameObject PANEL3;
    public GameObject PANEL4option;

    /// <summary>
    /// 0 is the title panel and 1 the view-select panel; 2 or more means the game is starting.
    /// </summary>
    private int TitleSceneNo;

    public GameObject SELECT_YELLOW;
    /// <summary>
    /// Local x of the selection highlight for VIEW_MODE 0, 1 and 2.
    /// </summary>
    private int[] VIEW_POINT={-596,0,596};
    public float CPOS;
    private bool ON_MOVE;
    private int JUMP_CNT;
    private int JUMP_STEP;
    private int JUMP_STEP_CNT;
   
    private float TM;
    private float TM2;
    private bool ON_ROTATION;
    private bool DSP_OPTION;
    public GameObject OPT_BUTTION;
    private int VIEW_MODE;
    private int TO_HISCORE;

   //スコア表示用
    public TextMeshProUGUI t_SCORE;
    public TextMeshProUGUI t_HISCORE;
    public TextMeshProUGUI mess;
    public TextMeshProUGUI[] OPT_VALUE=new TextMeshProUGUI[5];

    //sound files
    public AudioClip sound_start;
    public AudioClip sound_game_start;
    public AudioClip sound_SELECT;
    private AudioSource audioSource;

    

    // Start is called before the first frame update
    void Start()
    {
        
        //title
          TITLE3D = Instantiate(
                TITLE,
                new Vector3(0, 6,18),
                Quaternion.identity
            );
        //variation of title
        TITLE3D.transform.rotation=Quaternion.Euler(0f,180f,0);
        //audio
        audioSource = GetComponent<AudioSource>();
        audioSource.volume = 0.3f; 
        one_pass=true;
        mess.enabled = false;
       //プログラムをパネルで分けている
        PANEL1.SetActive(true);
        PANEL2.SetActive(false);
        PANEL3.SetActive(false);
        PANEL4option.SetActive(false);
        OPT_BUTTION.SetActive(true);
       
        //プレイヤー設定
         CPOS=-7.6f;
         PACMAN=Instantiate(
                PAC,
                new Vector3(CPOS,-0.5f,-2f),
                Quaternion.identity
            );
        PACMAN.transform.rotation=Quaternion.Euler(0f,90f,0);

        for (int i=0;i<4;i++){

         // Monsters trail 2 units behind at 1.2-unit spacing: with CPOS -7.6, monster 0 sits at x
         // -9.6 and monster 3 at -13.2.
         MON_POS[i]  = new Vector3(CPOS-i*1.2f-2,-0.5f,-2f);
         MONSTER[i]=Instantiate(
                MONSTERp[i],
                MON_POS[i] ,
                Quaternion.identity
            );
         MONSTER[i].transform.rotation=Quaternion.Euler(0f,90f,0);
        }

        ON_MOVE=false;
        JUMP_CNT=0;
        JUMP_STEP=1;
        JUMP_STEP_CNT=0;

        // Each visit to the title resets the run: score, stage, view mode, three lives and
        // GAME_START.
        GameController.SCORE=0;
        GameController.STAGE=0;
        TitleSceneNo=0;
        GameController.VIEW_MODE=0;
        GameController.PAC_LEFT= 3;
        GameController.GAME_START=false;

        DSP_OPTION=false;
        
        //OPTION設定
        SOUND_SW  = Convert.ToBoolean(PlayerPrefs.GetInt("SOUND" ,0));
        GameController.SOUND_SWITCH =SOUND_SW;
        OPT_VALUE[0].text=SOUND_SW.ToString();
        
        for (int i=0;i<8;i++)
        {
          GameController.HI_SCORE[i]= PlayerPrefs.GetInt("HISCORE"+i.ToString(),0);
          GameController.ROUND[i]= PlayerPrefs.GetInt("ROUND"+i.ToString(),0);
          GameController.VM[i]= PlayerPrefs.GetInt("VM"+i.ToString(),0);
        }
        OPT_VALUE[1].text=GameController.HI_SCORE[0].ToString();
        GameController.GAME_SPEED_HI= Convert.ToBoolean(PlayerPrefs.GetInt("HI-SPEED" ,0));
        OPT_VALUE[2].text=GameController.GAME_SPEED_HI.ToString();
         
        OPT_VALUE[3].text="-";
        OPT_VALUE[4].text="-";
        
        t_SCORE.text=GameController.UP1_SCORE.ToString("D6");
        t_HISCORE.text=GameController.HI_SCORE[0].ToString("D6");

        VIEW_MODE=0;
        ON_ROTATION=false;
        TO_HISCORE=0;
       
    }

    // Update is called once per frame
    void Update()
    {
        _time += Time.deltaTime;
        // Repeat wraps elapsed time into the range 0 to _cycle; with _cycle 1 the message shows
        // from 0.5 to 1.0 s of every second.
        var place = Mathf.Repeat((float)_time, _cycle);

        mess.enabled = (place >= _cycle * 0.5f);

        //キー入力
        if(Input.GetKey(KeyCode.Space) & one_pass & !DSP_OPTION){
           one_pass=false;
           TitleSceneNo+=1;
           if (SOUND_SW){
           audioSource.PlayOneShot(sound_start);
           }
           // NEXT_SCENE reads TitleSceneNo one second later to choose which panel to open.
           Invoke("NEXT_SCENE", 1);
        }

        //モンスターの眼球
         for (int i=0;i<4;i++){
            // The second child of each monster is rotated here at 90 degrees per second as its
            // eye.
            MON_EYE = MONSTER[i].transform.GetChild(1).gameObject;
            MON_POS[i]=MON_EYE.transform.position;
            MON_EYE.transform.Rotate(new Vector3(0, 90, 0) * Time.deltaTime);
         }

        TM+=Time.deltaTime; //こちしないと、一回で動いてしまう
       
         // TM is never reset in this file, so this gate only blocks the arrows and movement for
         // the first 0.4 s.
         if (TM>0.4f){

          if (ON_MOVE){
          MOVE_PACMAN();
          }
          if(Input.GetKeyDown(KeyCode.LeftArrow) & TitleSceneNo==1){
            VIEW_MODE-=1;
            // Left from 0 wraps to 2; the % 3 below leaves values 0 to 2 as they are.
            if (VIEW_MODE<0){VIEW_MODE=2;}
            VIEW_MODE %=3;
            SELECT_VIEW_POINT_sub(VIEW_MODE); 
          }

           if(Input.GetKeyDown(KeyCode.RightArrow) & TitleSceneNo==1){
            VIEW_MODE+=1;
            // Right from 2 wraps to 0 through the modulo.
            VIEW_MODE %=3;
            SELECT_VIEW_POINT_sub(VIEW_MODE); 
          }
         }

        TM2+=Time.deltaTime;
        // The spin only starts from the title panel.
        if (TM2> 3 && 
         TitleSceneNo==0
        ){
            ON_ROTATION =true;
        };
       
        if(ON_ROTATION){
          TITLE3D.transform.Rotate(new Vector3(360, 0, 0) * Time.deltaTime);
       
          // The title spins 360 degrees per second from TM2 3, so a full turn is done when TM2
          // reaches 4 at any frame rate, after which the title is reset.
          if (TM2>=4){
            ON_ROTATION = false; 
            TM2=0;
            TITLE3D.transform.rotation=Quaternion.Euler(0f,180f,0);
            if (SOUND_SW){
            audioSource.PlayOneShot(sound_SELECT);
            }
            // Each spin takes about 4 s (3 s wait plus 1 s turn), so the second one ends near 8 s
            // and the hi-score scene loads at 8.5 s. With options open the count keeps rising, and
            // the switch happens at the next spin after they close.
            TO_HISCORE+=1;
            if (TO_HISCORE>1 & !DSP_OPTION){
              TO_HISCORE=0;
              Invoke("TO_HISCORE_SCENE", 0.5f);
            }
          }
        }     

        //Esc でアプリケーション終了
        if (Input.GetKeyDown(KeyCode.Escape)){
            Application.Quit();
        }
        
    }

    /// <summary>
    /// Moves the highlight to VIEW_POINT[i] and stores the choice in GameController.VIEW_MODE.
    /// </summary>
    private void SELECT_VIEW_POINT_sub(int i){
      Vector3 pos = SELECT_YELLOW.transform.localPosition;
      pos.x=VIEW_POINT[i];
      SELECT_YELLOW.transform.localPosition=pos;
      GameController.VIEW_MODE=i;
      if (SOUND_SW){
      audioSource.PlayOneShot(sound_SELECT);
      }
    }

    private void TO_HISCORE_SCENE(){
    
        SceneManager.LoadScene("HiScoreScene");
    }
    
    private void MOVE_PACMAN(){
      
        // x advances 5.2 units per second whatever the frame rate.
        CPOS+= 5.2f*Time.deltaTime;
        Vector3 pos=this.PACMAN.transform.position;
        pos.x=CPOS;
        // Table values are halved and lowered by 0.5: 2 gives y 0.5 and 0 gives y -0.5.
        pos.y=Y_JUMP[JUMP_CNT]/2f-0.5f;
        JUMP_STEP_CNT +=1;
        // JUMP_CNT moves one entry every third call, that is every third frame while ON_MOVE is
        // set.
        if (JUMP_STEP_CNT>2){
          JUMP_STEP_CNT=0;
          JUMP_CNT +=JUMP_STEP; 
          // Past the last index the jump restarts from 0 with the height forced to the ground
          // value.
          if (JUMP_CNT>71) {
           JUMP_CNT=0; 
           pos.y=-0.5f;
          }
        }
       
        this.PACMAN.transform.position=pos;
       
        //MOVE MONSTER

        for(int i=0;i<4;i++){
          MON_POS[i]  = new Vector3(CPOS-i*1.2f-2,-0.5f,-2f);
          MONSTER[i].transform.position=MON_POS[i];
        }
    }

    private void NEXT_SCENE(){
    
      // After the first Space press only the panels swap; any later press starts the run.
      if (TitleSceneNo==1){
       TITLE3D.SetActive(false);
       one_pass=true;
       PANEL1.SetActive(false);
       PANEL2.SetActive(true);
       PANEL3.SetActive(false);
      } else {
        PANEL1.SetActive(false);
        PANEL2.SetActive(false);
        PANEL3.SetActive(true);
       
        if (SOUND_SW){
        audioSource.PlayOneShot(sound_game_start);
        }
        
        ON_MOVE=true;
        OPT_BUTTION.SetActive(false);
       

        // Lays a 20 by 3 strip of blocks under the runners: x -10 to 9, z -3 to -1, y -0.8.
        for (int xx=0;xx<20;xx++){
          for (int zz=-3;zz<0;zz++){
                Instantiate(
                BLOCK,
                new Vector3(xx-10,-0.8f,zz),
                Quaternion.identity
            );
          }
        }
        Invoke("GAME_START", 4);
      }

    }

    private void GAME_START(){
    
      SceneManager.LoadScene("STAGE1");
    
    }
    private void OnDestroy(){
        // Cancels any pending Invoke on this component when it is destroyed, e.g. by a scene load.
        CancelInvoke();
    }


 //OPTION

    public void OnClick_option(){
      TITLE3D.SetActive(false);
      PANEL4option.SetActive(true);
      // DSP_OPTION blocks Space and the hi-score switch until the panel closes.
      DSP_OPTION=true;

    }
    public void OnClick_V1(){
       SOUND_SW=!SOUND_SW;
       OPT_VALUE[0].text=SOUND_SW.ToString();
       GameController.SOUND_SWITCH =SOUND_SW;
    }
     public void OnClick_V2(){
       // Clears only the values in memory; PlayerPrefs keeps the old rows until the option panel
       // closes.
       for (int i=0;i<8;i++)
       {
       GameController.HI_SCORE[i]= 0;
       GameController.ROUND[i]= 0;
       GameController.VM[i]= 0;
       }
       OPT_VALUE[1].text=GameController.HI_SCORE[0].ToString();
    }
     public void OnClick_V3(){
      GameController.GAME_SPEED_HI=!GameController.GAME_SPEED_HI;
      OPT_VALUE[2].text=GameController.GAME_SPEED_HI.ToString();
    }

    public void OnClick_optionCLOSE(){
      PANEL4option.SetActive(false);
      DSP_OPTION=false;
      
      // Convert.ToInt16 turns the bool into 1 or 0 for storage as an int.
      PlayerPrefs.SetInt("SOUND",Convert.ToInt16(SOUND_SW));
      for (int i=0;i<8;i++)
      {
      PlayerPrefs.SetInt("HISCORE"+i.ToString(),GameController.HI_SCORE[i]);
      PlayerPrefs.SetInt("ROUND"+i.ToString(),GameController.ROUND[i]);
      PlayerPrefs.SetInt("VM"+i.ToString(),GameController.VM[i]);
      }
      PlayerPrefs.SetInt("HI-SPEED",Convert.ToInt16(GameController.GAME_SPEED_HI));
      
      PlayerPrefs.Save();
      // The title stays hidden on later panels, since NEXT_SCENE hid it there.
      if (TitleSceneNo==0){
      TITLE3D.SetActive(true);
      }

    }
   


    
}
