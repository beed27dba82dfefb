/*
 * Handles the player's trigger contacts: dots, energy balls, monsters, blue monsters and fruit.
 * The shared game state lives in GameMain's static fields, and this script writes to it: score,
 * MON_MODE and which of each monster's three model variants is active. An energy ball sets the
 * monsters' MON_MODE to 1, and POWERUP_OFF returns them to 0 eight seconds later. Score popups are
 * removed by Invoke three seconds after they appear. Update spins any popups still shown, and it
 * stops this object's audio once the dot count drops below zero.
 */
using UnityEngine;

public class PACMAN : MonoBehaviour
{
    public GameObject BASE_BLOCK;

   
    public GameObject[] MON_SCORE_=new GameObject[4];
    private GameObject[] MON_SCORE=new GameObject[4];
    public GameObject[] FRUIT_SCORE_=new GameObject[2];

    private GameObject FRUIT_SCORE;
    /// <summary>
    /// Indexed by GameMain.MON_move_direction to give a yaw in degrees, so a model that was just
    /// activated faces the way the monster is moving.
    /// </summary>
    private float[] angle = {270f, 90f,180f,0f};
    /// <summary>
    /// Points for successive monster catches within one power-up, picked by IJIKE_RENZOKU capped at
    /// index 3.
    /// </summary>
    private int[] GET_IJIKE_SCORE={200,400,1600,7650};
    /// <summary>
    /// True while the popup in the matching MON_SCORE slot exists and should spin.
    /// </summary>
    private bool[] DSP_MOJI_M=new bool[4];

    private Animator animator;
    /// <summary>
    /// Counts POWERUP_OFF calls still pending, so an energy ball eaten during a power-up extends it
    /// instead of letting the first timer end it.
    /// </summary>
    private int ON_POWER_UP;

    private bool DSP_MOJI_F;
 

    private bool SOUND_SW;
    /// <summary>
    /// Counts catches since the power-up last fully ended; only POWERUP_OFF resets it.
    /// </summary>
    private int IJIKE_RENZOKU;

    public AudioClip sound_pac;
    public AudioClip sound_pac_BIG;
    public AudioClip sound_pac_DOWN;
    public AudioClip sound_kowai;
    public AudioClip sound_MONEAT;
    private AudioSource audioSource;
    /// <summary>
    /// Static, so shared by every PACMAN instance and reachable as PACMAN.one_pass; Start sets both
    /// flags back to true.
    /// </summary>
    public static bool one_pass;
    public static bool one_pass2;
  
    // Start is called before the first frame update
    void Start()
    {
        audioSource = GetComponent<AudioSource>();
        audioSource.volume = 0.5f; 
        SOUND_SW = GameController.SOUND_SWITCH;
        one_pass=true;
        one_pass2=true;
        animator = GetComponent<Animator>();//blend animation
        animator.SetBool("isDETH", false);
        ON_POWER_UP=0;
        DSP_MOJI_F=false;
        for (int i=0;i<4;i++){
          DSP_MOJI_M[i]=false;
        }
        IJIKE_RENZOKU=0;
    }

    // Update is called once per frame
    void Update()
    {
        // one_pass2 lets the audio stop happen once, not on every frame after the dots run out.
        if (GameMain.NO_OF_DOTS<0 && one_pass2){
        one_pass2 = false;
        audioSource.Stop();
        }

        if (DSP_MOJI_F){
        // Multiplying by deltaTime makes the spin 180 degrees per second about Y at any frame
        // rate.
        FRUIT_SCORE.transform.Rotate(new Vector3(0, 180, 0) * Time.deltaTime);
        }

        for (int i=0;i<4;i++){
            if (DSP_MOJI_M[i]){
            MON_SCORE[i].transform.Rotate(new Vector3(0, 180, 0) * Time.deltaTime);
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag=="DOT") {
            Vector3 pos= other.transform.position;
            Destroy(other.gameObject);
            // Rounding the eaten dot's position gives the integer cell passed to EAT_DOT, e.g. x
            // 3.98 becomes 4.
            int xx = (int)System.Math.Round(pos.x);
            int zz= (int)System.Math.Round(pos.z);
            GameMain.EAT_DOT(xx,zz);
            GameMain.score +=60;
            
            if (SOUND_SW){
            audioSource.PlayOneShot(sound_pac);
            }
        }
        
        if (other.tag=="DOTB") {
            Vector3 pos= other.transform.position;
            Destroy(other.gameObject);
            int xx = (int)System.Math.Round(pos.x);
            int zz= (int)System.Math.Round(pos.z);
            GameMain.EAT_DOT(xx,zz);
            GameMain.score +=200;

            //collect ENERGY BALL
            //monster change the color BLUE
            if (SOUND_SW){
            audioSource.PlayOneShot(sound_pac_BIG);
            }
            for (int i=0;i<4;i++){
             // Only monsters in mode 0 turn blue; monsters already in mode 1 or 2 keep their mode
             // and model.
             if (GameMain.MON_MODE[i] == 0) {
                GameMain.MON_MODE[i] = 1;
                GameMain.MONSTER[0, i].SetActive(false);
                GameMain.MONSTER[1, i].SetActive(true);
                GameMain.MONSTER[2, i].SetActive(false);
                // The blue model was inactive while the normal one moved, so it is turned to the
                // current direction before showing.
                GameMain.MONSTER[1, i].transform.rotation=Quaternion.Euler(0f,angle[GameMain.MON_move_direction[i]],0);
            }
            }
            if (SOUND_SW){
            // Stop cuts one-shots already playing, including the sound_pac_BIG just started,
            // before the frightened sound.
            audioSource.Stop();
            audioSource.PlayOneShot(sound_kowai);
            }
            ON_POWER_UP +=1;
            Debug.Log("POWER UP   ON_POWER_UP"+ON_POWER_UP.ToString());
            GameMain.GET_POWERUP=true;
            // Each ball adds one and schedules one POWERUP_OFF: balls at 0 s and 5 s give a count
            // of 2, the 8 s call drops it to 1 with no reset, and the power-up ends at 13 s.
            Invoke("POWERUP_OFF",8);
        }    

        //DETH
        if (other.tag=="MONSTER"){
          // one_pass is shared with the monster-eating branch below.
          if(one_pass){
            // With MUTEKI set the contact is ignored and one_pass stays true for later catches.
            one_pass=GameController.MUTEKI; 
            if (!GameController.MUTEKI){
              GameMain.stop = true;
              animator.SetBool("isDETH", true);
              GameMain.isDETH = true; 
             
              if (SOUND_SW){
              audioSource.PlayOneShot(sound_pac_DOWN);
              }
            }
          }  
                 
        }

        //EAT MONSTER
        if (other.tag=="0" | other.tag=="1" | other.tag=="2" |other.tag=="3"){
          if(one_pass){
            one_pass=false; 
             
           //捕食の時
            if (SOUND_SW){
            audioSource.PlayOneShot(sound_MONEAT);
            }
            int i= int.Parse(other.tag);
            //捕食するとステータスを”EATEN”にセットする
            GameMain.MON_MODE[i] = 2;  //EATEN
            GameMain.MONSTER[0, i].SetActive(false);
            GameMain.MONSTER[1, i].SetActive(false);
            GameMain.MONSTER[2, i].SetActive(true);
            GameMain.MONSTER[2, i].transform.rotation=Quaternion.Euler(0f,angle[GameMain.MON_move_direction[i]],0);
            one_pass=true;
            int ij=IJIKE_RENZOKU;
            // Capping keeps the index inside GET_IJIKE_SCORE: catches score 200, 400, 1600, then
            // 7650 for the fourth and any later one.
            if (ij>3){ij=3;}
            GameMain.score+=GET_IJIKE_SCORE[ij];
            // The popup slot is the capped index too, so a fifth or later catch shows 7650 again.
            MON_SCORE[ij]=Instantiate(MON_SCORE_[ij],other.transform.position,Quaternion.identity);
            
            DSP_MOJI_M[ij]=true;
            // One OFF method per slot, because Invoke takes only a method name and no argument.
            switch(ij){
              case 0:
              Invoke("IJIKE_MOJI_OFF0",3);
              break;
              case 1:
              Invoke("IJIKE_MOJI_OFF1",3);
              break;
              case 2:
              Invoke("IJIKE_MOJI_OFF2",3);
              break;
              case 3:
              Invoke("IJIKE_MOJI_OFF3",3);
              break;
            }
            IJIKE_RENZOKU+=1;
          }
        }

        //GET FRUIT
        if (other.tag=="FRUIT"){
            GameMain.ON_DSP_FRUIT=false;
            Destroy (other.gameObject);
            int ds=0;
            // ds is 0 on stage 0 and 1 afterwards, so fruit gives 1000 points then 2000; ds also
            // picks the popup prefab.
            if (GameController.STAGE>0){ds=1;}
            GameMain.score +=1000+ds*1000;
           

            DSP_MOJI_F=true;
            FRUIT_SCORE=Instantiate(FRUIT_SCORE_[ds],other.transform.position,Quaternion.identity);
            
            Invoke("FRUIT_SCORE_DSP_OFF",3);

            if (SOUND_SW){
            audioSource.PlayOneShot(sound_pac_BIG);
            }

        }

   
    
    }

    /// <summary>
    /// Each OFF method clears the spin flag of its slot and destroys that slot's popup.
    /// </summary>
    private void IJIKE_MOJI_OFF0(){

        DSP_MOJI_M[0]=false;
        Destroy(MON_SCORE[0]);
    }
    private void IJIKE_MOJI_OFF1(){

        DSP_MOJI_M[1]=false;
        Destroy(MON_SCORE[1]);
    }
    private void IJIKE_MOJI_OFF2(){

        DSP_MOJI_M[2]=false;
        Destroy(MON_SCORE[2]);
    }
    private void IJIKE_MOJI_OFF3(){

        DSP_MOJI_M[3]=false;
        Destroy(MON_SCORE[3]);
    }

    private void FRUIT_SCORE_DSP_OFF(){
        DSP_MOJI_F=false;
        Destroy(FRUIT_SCORE);
    }

    private void POWERUP_OFF()
    {
        ON_POWER_UP--;
        // The power-up ends only when the last pending call arrives; the count is clamped back to
        // zero.
        if (ON_POWER_UP<=0)
        {
          IJIKE_RENZOKU=0;
          ON_POWER_UP=0;
          Debug.Log("POWER OFF");
          GameMain.GET_POWERUP=false;
          for (int i=0;i<4;i++){
           // Only monsters still in mode 1 are turned back; monsters in mode 2 are left as they
           // are.
           if (GameMain.MON_MODE[i] == 1) {
            GameMain.MON_MODE[i] = 0;
            GameMain.MONSTER[0, i].transform.rotation=Quaternion.Euler(0f,angle[GameMain.MON_move_direction[i]],0);
            GameMain.MONSTER[0, i].SetActive(true);
            GameMain.MONSTER[1, i].SetActive(false);
            GameMain.MONSTER[2, i].SetActive(false);
            if (SOUND_SW){
            // This uses the normal model's own AudioSource, not this object's, and starts it
            // looping at volume 0.8.
            AudioSource audioSource = GameMain.MONSTER[0, i].GetComponent<AudioSource>();
            audioSource.loop = true;
            audioSource.volume=0.8f; 
            audioSource.Play();
            }
            }
          }          
        }  
    }
}
