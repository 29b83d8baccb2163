/*
 * Checks start-up and the menus. Loading writes save keys once and keeps existing values across a
 * reload. It builds zone 0: 8 lines of distinct platforms colored with the zone color, plus a
 * banner ad. Menu commands then switch sections and pick either the cube or the character as the
 * player.
 */
using System.Linq;
using AdsManagerAPI;
using UnityEngine;
using Xunit;

public class _start_tests
{
    [Fact]
    public void _start_up_writes_defaults_once_and_builds_zone_0()
    {
        _scene._load();
        Assert.True(PlayerPrefs.HasKey("_attemp"));
        // Values written between the two loads must survive the second load, which shows defaults
        // are only written where a key is missing.
        PlayerPrefs.SetInt("_best_score", 120);
        PlayerPrefs.SetInt("_money", 45);
        _example._load();
        Assert.Equal(120, PlayerPrefs.GetInt("_best_score"));
        Assert.Equal("120", _scene._ui._best_score[0].text);
        Assert.Equal("45", _scene._ui._money.text);

        _generate_stage _g = _generate_stage.instance;
        _stage_control _zone = _g._levels[0];
        Assert.Equal(8, _g._scroll_platforms.Count);
        foreach (Transform _t in _g._scroll_platforms.SelectMany(_s => _s._objs))
        {
            Assert.True(_t.gameObject.activeSelf);
            Assert.Contains(_t.GetComponent<Renderer>().material, _zone._platforms_style.Single(_s => _s._prefab.name == _t.gameObject.name)._materials);
        }
        // 8 lines × 15 platforms gives 120; Distinct shows no platform is shared by two lines.
        Assert.Equal(120, _g._scroll_platforms.SelectMany(_s => _s._objs).Distinct().Count());
        Assert.Equal(_zone._color_zone, RenderSettings.ambientLight);
        Assert.Equal(_zone._color_zone, _g._start_platform.GetComponent<Renderer>().material.GetColor("_EmissionColor"));
        Assert.Equal(_zone._color_zone, GameObject.Find("_Grid_Background").GetComponent<Renderer>().material.GetColor("_Color"));
        Assert.Equal(_zone._color_zone, _scene._ui._zone_colored[0].color);
        Assert.True(AdsManager.Instance._banner);
    }

    [Fact]
    public void _menus_lead_from_home_to_play_with_the_chosen_player()
    {
        _scene._load(("_combo_x5", 1));
        _Player _p = _Player.instance;
        // Gravity stays off until a player is chosen.
        Assert.StartsWith("sections=4 ", _example._run("_start_Btn"));
        Assert.False(_p.GetComponent<Rigidbody>().useGravity);
        _example._run("_play_game 1");
        Assert.True(_p._cube.activeSelf && !_p._is_character);
        // Choosing 0 returns to section 0, shows the character instead of the cube, turns on
        // gravity and hides the banner.
        Assert.StartsWith("sections=0 ", _example._run("_play_game 0"));
        Assert.True(_p._is_character && _p._Character_Renderer.gameObject.activeSelf && !_p._cube.activeSelf);
        Assert.True(_p.GetComponent<Rigidbody>().useGravity);
        Assert.False(AdsManager.Instance._banner);
        _example._run("wait 1.1");
        // After 1.1 seconds gameplay item 1 has slid to about -1010, within 10, while item 0 stays
        // at -1400.
        Assert.Equal(-1010, _scene._ui._items_gameplay[1].rectTransform.localPosition.x, 10f);
        Assert.Equal(-1400, _scene._ui._items_gameplay[0].rectTransform.localPosition.x);
    }
}
