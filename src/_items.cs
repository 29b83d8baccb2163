/*
 * Reloads the owned slowdown, x5 and x10 counts and the attempt flag from PlayerPrefs. It then
 * enables each shop button only while the money on the _generate_stage of the same object is at
 * least that button's price; for example, 180 against prices of 100, 150, 250 and 200 leaves the
 * first two usable.
 */
using UnityEngine;
using UnityEngine.UI;

public class _items : MonoBehaviour
{
    [HideInInspector] public int _slowdown, _combo_x5, _combo_x10; // ITENS COMPRADOS
    [HideInInspector] public bool _use_attempt;
    public Button[] _shop_buttons;
    public int[] _prices; // PREÇO DE CADA BOTÃO

    public void _check_attempts()
    {
        _use_attempt = PlayerPrefs.GetInt("_attemp") > 0;
    }

    public void _check_shop_buttons()
    {
        _slowdown = PlayerPrefs.GetInt("_slowdown");
        _combo_x5 = PlayerPrefs.GetInt("_combo_x5");
        _combo_x10 = PlayerPrefs.GetInt("_combo_x10");
        _check_attempts();
        for (int i = 0; i < _shop_buttons.Length; i++)
        {
            _shop_buttons[i].interactable = GetComponent<_generate_stage>()._player_money >= _prices[i];
        }
    }
}
