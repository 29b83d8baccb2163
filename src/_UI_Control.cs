/*
 * Holds references to the HUD and menu objects and makes small changes to them. _update_money
 * writes the money text and saves the same value under "_money", and _update_colors paints each
 * graphic in _zone_colored with the zone colour. The slowdown overlay is switched by _slow_effect
 * and turned off by _stop_effects.
 */
using UnityEngine;
using UnityEngine.UI;

public class _UI_Control : MonoBehaviour
{
    public Text[] _score; // PONTOS: HUD E FIM DE JOGO
    public Text[] _best_score;
    public Text _money, _new_money, _T_new_zone_level;
    public Animator _new_zone_level, _new_attempt;
    public GameObject _n_record, _slow_screen;
    public GameObject[] _sections;
    public Image _combo, _combo_item;
    public Image[] _items_gameplay;
    public Graphic[] _zone_colored; // UI NA COR DA ZONA

    public void _update_money(int _m)
    {
        _money.text = _m.ToString();
        PlayerPrefs.SetInt("_money", _m);
    }

    public void _update_colors(Color _c)
    {
        for (int i = 0; i < _zone_colored.Length; i++)
        {
            _zone_colored[i].color = _c;
        }
    }

    public void _slow_effect(bool _on)
    {
        _slow_screen.SetActive(_on);
    }

    public void _stop_effects()
    {
        _slow_effect(false);
    }
}
