using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Stage script of scene STAGE1: builds the maze, moves the player on the arrow keys, shows the
/// fruit, and handles lives, game over and the cleared stage. PACMAN reads and sets its statics.
/// </summary>
public class GameMain : MonoBehaviour
{
    public GameObject PAC, BLOCK, DOT, DOTB, FRUIT;
    // Enemy models by m*4+i: m 0 normal, 1 weak, 2 eaten; i the enemy.
    public GameObject[] MONSTERp = new GameObject[12];

    public static int NO_OF_DOTS, score;
    public static int[] MON_MODE = new int[4];
    public static int[] MON_move_direction = new int[4];
    public static GameObject[,] MONSTER = new GameObject[3, 4];
    public static bool GET_POWERUP, stop, isDETH, ON_DSP_FRUIT;

    // '#' wall, '.' DOT, 'o' DOTB, 'P' player start and fruit, '0'-'3' enemy homes; the top row is the highest z.
    private static string[] MAZE = {
        "###########",
        "#o.......o#",
        "#.##0#1##.#",
        "#....P....#",
        "#.##2#3##.#",
        "#o.......o#",
        "###########"};
    private static char[][] MAP;

    // Headings in the order of PACMAN's angle table: left, right, down, up.
    private int[] DX = {-1, 1, 0, 0}, DZ = {0, 0, -1, 1};
    private float[] angle = {270f, 90f, 180f, 0f};
    private KeyCode[] KEY = {KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.DownArrow, KeyCode.UpArrow};

    private GameObject PLAYER;
    private int START_X, START_Z, PX, PZ, PAC_DIR, KEY_DIR, HALF_DOTS;
    private bool FRUIT_DONE;

    // Start is called before the first frame update
    void Start()
    {
        GameController.GAME_START = true;
        score = GameController.SCORE;
        stop = false;
        isDETH = false;
        ON_DSP_FRUIT = false;
        FRUIT_DONE = false;
        MAP = System.Array.ConvertAll(MAZE, s => s.ToCharArray());
        NO_OF_DOTS = 0;
        for (int z = 0; z < MAP.Length; z++){
          for (int x = 0; x < MAP[0].Length; x++){
            char c = CELL(x, z);
            Vector3 pos = new Vector3(x, 0, z);
            if (c == '#') { Instantiate(BLOCK, pos, Quaternion.identity); }
            if (c == '.' | c == 'o') {
              Instantiate(c == '.' ? DOT : DOTB, pos, Quaternion.identity);
              NO_OF_DOTS += 1;
            }
            if (c == 'P') { START_X = x; START_Z = z; }
            if (c >= '0' && c <= '3') {
              int i = c - '0';
              for (int m = 0; m < 3; m++){
                MONSTER[m, i] = Instantiate(MONSTERp[m * 4 + i], pos, Quaternion.identity);
              }
            }
          }
        }
        HALF_DOTS = NO_OF_DOTS / 2;
        PAC_START();
        MON_START();
    }

    // Update is called once per frame
    void Update()
    {
        if (isDETH){
          isDETH = false;
          Invoke("PAC_DOWN", 3);
        }
        // The last dot: -1 tells PACMAN to silence the player.
        if (NO_OF_DOTS == 0){
          NO_OF_DOTS = -1;
          stop = true;
          Invoke("NEXT_STAGE", 3);
        }
        if (stop) { return; }

        for (int k = 0; k < 4; k++){
          if (Input.GetKeyDown(KEY[k])) { KEY_DIR = k; }
        }
        if (!FRUIT_DONE && NO_OF_DOTS <= HALF_DOTS){
          FRUIT_DONE = true;
          ON_DSP_FRUIT = true;
          Instantiate(FRUIT, new Vector3(START_X, 0, START_Z), Quaternion.identity);
        }
        MOVE_PACMAN();
    }

    public static void EAT_DOT(int x, int z)
    {
        MAP[MAP.Length - 1 - z][x] = ' ';
        NO_OF_DOTS -= 1;
    }

    private static char CELL(int x, int z) { return MAP[MAP.Length - 1 - z][x]; }

    // Moves toward the target cell; on reaching it, turns to the last arrow key's heading if that
    // cell is free, and goes on while the heading is free.
    private void MOVE_PACMAN()
    {
        float step = (GameController.GAME_SPEED_HI ? 8f : 4f) * Time.deltaTime;
        Vector3 pos = PLAYER.transform.position;
        if (System.Math.Abs(PX - pos.x) + System.Math.Abs(PZ - pos.z) <= step){
          pos = new Vector3(PX, pos.y, PZ);
          if (KEY_DIR >= 0 && CELL(PX + DX[KEY_DIR], PZ + DZ[KEY_DIR]) != '#') { PAC_DIR = KEY_DIR; }
          if (PAC_DIR >= 0 && CELL(PX + DX[PAC_DIR], PZ + DZ[PAC_DIR]) != '#'){
            PX += DX[PAC_DIR];
            PZ += DZ[PAC_DIR];
            PLAYER.transform.rotation = Quaternion.Euler(0f, angle[PAC_DIR], 0);
          }
        } else {
          pos = pos + new Vector3(DX[PAC_DIR], 0, DZ[PAC_DIR]) * step;
        }
        PLAYER.transform.position = pos;
    }

    private void PAC_START()
    {
        PX = START_X;
        PZ = START_Z;
        PAC_DIR = -1;
        KEY_DIR = -1;
        PLAYER = Instantiate(PAC, new Vector3(PX, 0, PZ), Quaternion.identity);
    }

    private void MON_START()
    {
        GET_POWERUP = false;
        for (int i = 0; i < 4; i++){
          MON_MODE[i] = 0;
          MON_move_direction[i] = 3;
          MONSTER[0, i].SetActive(true);
          MONSTER[1, i].SetActive(false);
          MONSTER[2, i].SetActive(false);
          if (GameController.SOUND_SWITCH){
            AudioSource audioSource = MONSTER[0, i].GetComponent<AudioSource>();
            audioSource.loop = true;
            audioSource.volume = 0.8f;
            audioSource.Play();
          }
        }
    }

    private void PAC_DOWN()
    {
        GameController.PAC_LEFT -= 1;
        if (GameController.PAC_LEFT > 0){
          Destroy(PLAYER);
          PAC_START();
          MON_START();
          stop = false;
          return;
        }
        // Game over: the score enters the table at its rank; the rows below move down.
        GameController.UP1_SCORE = score;
        int r = 8;
        while (r > 0 && score > GameController.HI_SCORE[r - 1]) { r--; }
        for (int k = 7; k > r; k--){
          GameController.HI_SCORE[k] = GameController.HI_SCORE[k - 1];
          GameController.ROUND[k] = GameController.ROUND[k - 1];
          GameController.VM[k] = GameController.VM[k - 1];
        }
        if (r < 8){
          GameController.HI_SCORE[r] = score;
          GameController.ROUND[r] = GameController.STAGE + 1;
          GameController.VM[r] = GameController.VIEW_MODE;
        }
        SceneManager.LoadScene("EndingScene");
    }

    private void NEXT_STAGE()
    {
        GameController.STAGE += 1;
        GameController.SCORE = score;
        SceneManager.LoadScene("STAGE1");
    }
}
