/*
 * Drives the game end to end through _example._run. Each test first calls _scene._load with pairs
 * of saved keys and values, then feeds command lines and checks the returned status line,
 * PlayerPrefs, UI objects and the engine's recorded state. Game time moves only on "wait" lines,
 * _engine calls and the single frame before each command, so delays such as 4 s or 30 s are
 * checked to within a frame or two.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine.UI;
using AdsManagerAPI;
using UnityEngine;
using Xunit;

public class _end_tests
{
    /// <summary>
    /// Only the last screen is returned, so an error line from an earlier command goes unseen
    /// unless a later assertion fails.
    /// </summary>
    private static string _run(params string[] _lines)
    {
        string _screen = "";
        foreach (string _line in _lines)
        {
            _screen = _example._run(_line);
        }
        return _screen;
    }

    [Fact]
    public void _game_over_saves_only_a_beaten_best_score_and_adds_rounded_coins()
    {
        _scene._load(("_best_score", 40), ("_money", 5));
        // The interstitial count sits on a static instance shared by all tests, so it is compared
        // with the value read just before.
        int _ads = AdsManager.Instance._interstitials;
        _run("_start_Btn", "_play_game 0", "_add_score", "_add_score", "wait 2.1", "_add_score", "wait 2.1", "_add_score");
        // The score of 50 beats the saved best of 40, so best becomes 50, the record mark shows
        // and one interstitial is counted. Money grows from 5 to 7 with 2 coins, and both values
        // are saved.
        Assert.Equal("sections=1 score=50 best=50 money=7 coins=2 ambient=0.1,0.8,1 banner=on", _run("_gameover"));
        Assert.True(_scene._ui._n_record.activeSelf);
        Assert.Equal(_ads + 1, AdsManager.Instance._interstitials);
        Assert.Equal(50, PlayerPrefs.GetInt("_best_score"));
        Assert.Equal(7, PlayerPrefs.GetInt("_money"));

        // After a retry, one platform gives 10, which does not beat 50: no record mark, no coins,
        // and the saved best stays 50.
        Assert.StartsWith("sections=1 score=10 best=50 money=7 coins=0 ", _run("_retry_full_game", "wait 2.1", "_add_score", "_gameover"));
        Assert.False(_scene._ui._n_record.activeSelf);
        Assert.Equal(50, PlayerPrefs.GetInt("_best_score"));
    }

    [Fact]
    public void _an_owned_attempt_prompts_and_the_full_game_over_follows_4_seconds_later()
    {
        _scene._load(("_attemp", 1));
        // With one saved attempt, the game over first plays the prompt's "_attempt_start" state
        // with no section open. Section 1 appears only between 3.9 s and 4.1 s later.
        _run("_start_Btn", "_play_game 0", "_add_score", "_gameover");
        Animator _prompt = _scene._ui._new_attempt;
        Assert.True(_prompt.gameObject.activeSelf && !_prompt.GetBool("_end"));
        Assert.Equal("_attempt_start", _prompt._state);
        Assert.StartsWith("sections=0 ", _run("wait 3.9"));
        Assert.StartsWith("sections=1 ", _run("wait 0.2"));
    }

    [Fact]
    public void _a_new_attempt_rebuilds_the_zone_keeps_the_score_and_prompts_again_next_time()
    {
        _generate_stage _g = _scene._load(("_attemp", 1));
        _run("_start_Btn", "_play_game 0", "_add_score", "_hidden 0", "_gameover", "wait 0.5");
        // Taking the attempt keeps the score of 10, plays the attempt clip, revives the player at
        // height 0.5 and sets every line back to x 0. The next game over prompts again.
        Assert.StartsWith("sections=0 score=10 ", _run("_stop_countown_attempt"));
        Assert.True(_scene._ui._new_attempt.GetBool("_end"));
        Assert.Contains(_audio_control.instance._attempt_clip, _audio_control.instance.GetComponent<AudioSource>()._played);
        Assert.True(_Player.instance.gameObject.activeSelf && !_g._is_gameover);
        Assert.Equal(0.5f, _Player.instance.transform.position.y);
        Assert.All(_g._scroll_platforms, _s => Assert.Equal(0, _s._line_obj.position.x));
        Assert.StartsWith("sections=0 ", _run("wait 5"));
        Assert.Equal(0.3f, _g._scroll_platforms[0]._line_obj.position.z, 0.001f);
        _run("_gameover");
        Assert.False(_scene._ui._new_attempt.GetBool("_end"));
    }

    [Fact]
    public void _retry_starts_zone_0_afresh_even_during_a_slowdown_and_a_hidden_line()
    {
        UnityEngine.Random.InitState(1);
        _generate_stage _g = _scene._load();
        _run("_start_Btn", "_play_game 0", "_add_score", "_add_score", "_add_score", "_add_score", "wait 3");
        _run("_add_item_combo 5", "_slowdown", "_hidden 0", "_gameover");
        // The retry clears the slowdown, the x5 item and the hidden line: no section is open, the
        // score is 0, the banner is off, the pitch is 1, and each line's speed lies inside zone
        // 0's range.
        Assert.Equal("sections=0 score=0 best=100 money=3 coins=3 ambient=0.1,0.8,1 banner=off", _run("_retry_full_game"));
        Assert.False(_scene._ui._sections[2].activeSelf);
        Assert.Equal(1f, _audio_control.instance.GetComponent<AudioSource>().pitch);
        Assert.All(_g._scroll_platforms, _s => Assert.InRange(_scene._rolled_speed(_s), _g._levels[0]._speed_minimum, _g._levels[0]._speed_maximum));
        _engine._seconds(1.1f);
        Assert.Equal(0.3f, _g._scroll_platforms[0]._line_obj.position.z, 0.001f);
        Assert.StartsWith("sections=0 score=10 ", _run("_add_score"));
    }

    [Fact]
    public void _the_shop_opens_over_home_or_game_over_and_a_purchase_spends_money()
    {
        _scene._load(("_money", 300), ("_slowdown", 1));
        Assert.StartsWith("sections=3 ", _run("_open_shop"));
        // Spending 120 of 300 leaves 180, which is saved, so only the buttons priced 100 and 150
        // are usable; the owned slowdown's icon is at about x -1010.
        Assert.StartsWith("sections=5 score=0 best=0 money=180 ", _run("_shop_discount 120", "_close_shop", "wait 1"));
        Assert.Equal(180, PlayerPrefs.GetInt("_money"));
        Assert.Equal(new[] { true, true, false, false }, _generate_stage.instance.GetComponent<_items>()._shop_buttons.Select(_b => _b.interactable));
        Assert.Equal(-1010, _scene._ui._items_gameplay[0].rectTransform.localPosition.x, 10f);
        Assert.StartsWith("sections=3 ", _run("_start_Btn", "_play_game 0", "_gameover", "_open_shop"));
        Assert.StartsWith("sections=1 ", _run("_close_shop"));
    }

    [Fact]
    public void _slowdown_halves_the_lines_and_those_built_meanwhile_for_30_seconds()
    {
        _generate_stage _g = _scene._load();
        float[] _before = _g._scroll_platforms.Select(_s => _s._speed).ToArray();
        _run("_slowdown");
        // Slowdown halves every line's speed, sets the pitch to 0.5 and shows the overlay; a line
        // rebuilt meanwhile by "_hidden 0" rolls a zone-0 speed that is also halved.
        Assert.Equal(_before.Select(_s => _s / 2), _g._scroll_platforms.Select(_s => _s._speed));
        Assert.Equal(0.5f, _audio_control.instance.GetComponent<AudioSource>().pitch, 0.001f);
        Assert.True(_scene._ui._slow_screen.activeSelf);
        _run("_hidden 0", "wait 1.1");
        Assert.InRange(_scene._rolled_speed(_g._scroll_platforms[0]) * 2, _g._levels[0]._speed_minimum, _g._levels[0]._speed_maximum);
        _run("wait 29");
        Assert.Equal(_before.Skip(1), _g._scroll_platforms.Skip(1).Select(_s => _s._speed));
        Assert.Equal(1f, _audio_control.instance.GetComponent<AudioSource>().pitch);
        Assert.False(_scene._ui._slow_screen.activeSelf);
    }

    [Fact]
    public void _combo_item_control_distance_and_hud_items()
    {
        _generate_stage _g = _scene._load();
        _scene._ui._combo_item.enabled = true;
        // With the x5 item, one platform gives 50 instead of 10; 10 s later a platform adds only
        // 10 and the combo icon is disabled.
        Assert.StartsWith("sections=5 score=50 ", _run("_add_item_combo 5", "_add_score"));
        Assert.StartsWith("sections=5 score=60 ", _run("wait 10", "_add_score"));
        Assert.False(_scene._ui._combo_item.enabled);

        _engine._frames(100);
        _Player.instance._in_line = 1;
        float _held = _g._scroll_platforms[2]._objs[5].position.x;
        _g._control_distance();
        Assert.Equal(_held, _g._scroll_platforms[2]._objs[5].position.x);
        foreach (_scroll _s in _g._scroll_platforms.Skip(3))
        {
            for (int e = 1; e < 15; e++)
            {
                Assert.Equal(_scene._half(_s._objs[e]) + _scene._half(_s._objs[e - 1]), _s._objs[e].position.x - _s._objs[e - 1].position.x, 0.001f);
            }
        }

        Image _item = _scene._ui._items_gameplay[2];
        // "_move_item_hud 2" slides item 2 in to about x -1010 and makes it clickable; with a
        // second argument of 1, it slides back to -1400 and stops taking clicks.
        _run("_move_item_hud 2", "wait 1");
        Assert.True(_item.raycastTarget);
        Assert.Equal(-1010, _item.rectTransform.localPosition.x, 10f);
        _run("_move_item_hud 2 1", "wait 1");
        Assert.False(_item.raycastTarget);
        Assert.Equal(-1400, _item.rectTransform.localPosition.x, 10f);
    }

    [Fact]
    public void _home_reloads_the_saved_scores_and_rate_opens_the_store_page()
    {
        _generate_stage _g = _scene._load(("_money", 70));
        _run("_play_game 0", "_add_score", "_gameover");
        // _home reloads the scene, so a new _generate_stage shows the home section with the saved
        // best of 10 and money of 70.
        Assert.StartsWith("sections=5 score=0 best=10 money=70 ", _run("_home"));
        Assert.NotSame(_g, _generate_stage.instance);
        TextWriter _out = Console.Out;
        StringWriter _printed = new StringWriter();
        Console.SetOut(_printed);
        _run("_Rate_Btn");
        Console.SetOut(_out);
        Assert.Contains("details?id=" + Application.bundleIdentifier, _printed.ToString());
    }
}
