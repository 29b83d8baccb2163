/*
 * Holds the player's state flags and its two looks, and _change_char keeps exactly one of them
 * active: 0 shows the character and any other value shows the cube. The instance property finds
 * the first active _Player once and keeps it until that object is destroyed, then looks it up
 * again on the next access.
 */
using UnityEngine;

public class _Player : MonoBehaviour
{
    private static _Player _instance;

    [HideInInspector] public bool _jump; // PULANDO
    [HideInInspector] public bool _is_character; // PERSONAGEM OU CUBO
    [HideInInspector] public int _in_line; // LINHA ATUAL
    public GameObject _cube;
    public Renderer _Character_Renderer;
    public Animator _anim;

    public static _Player instance
    {
        get
        {
            if (!_instance)
            {
                _instance = FindObjectOfType(typeof(_Player)) as _Player;
            }
            return _instance;
        }
    }

    // 1 MOSTRA O CUBO, 0 O PERSONAGEM.
    public void _change_char(int _iscube)
    {
        _is_character = _iscube == 0;
        _cube.SetActive(!_is_character);
        _Character_Renderer.gameObject.SetActive(_is_character);
    }
}
