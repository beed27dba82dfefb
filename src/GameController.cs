/*
 * Keeps game state in static fields that other scenes read; Start copies the inspector's SOUND_SW
 * into static SOUND_SWITCH, which the ending screen checks.
 */
using UnityEngine;

public class GameController : MonoBehaviour
{
    public static bool SOUND_SWITCH;
    public static int SCORE, UP1_SCORE, STAGE;
    public static int[] HI_SCORE = new int[8],
	ROUND = new int[8],
	VM = new int[8];

    public bool SOUND_SW;
	public static int VIEW_MODE;
	public static int PAC_LEFT;
    public static bool MUTEKI;
    public static bool
	GAME_SPEED_HI,
	GAME_START;

    // Use this for initialization
    void Start()
	{ SOUND_SWITCH = SOUND_SW; }
}
