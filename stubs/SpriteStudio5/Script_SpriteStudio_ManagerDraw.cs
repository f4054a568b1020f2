// Stand-in for the SpriteStudio 5 player's Script_SpriteStudio_ManagerDraw: the draw manager that roots refer to; here it draws nothing.
using UnityEngine;

public class Script_SpriteStudio_ManagerDraw : MonoBehaviour
{
}
