/*
 * Plays the example scene through xUnit facts. Each fact loads a clean save with _scene._load,
 * advances time with _engine._frames or _engine._seconds, and sends game commands through
 * _example._run. It then checks positions, speeds, colors and UI state. The facts share singletons
 * and PlayerPrefs, which is why the assembly turns off parallel test runs.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class _play_tests
{
    [Fact]
    public void _lines_scroll_zigzag_and_recycle_platforms_spaced_by_the_zone()
    {
        _generate_stage _g = _scene._load();
        _stage_control _zone = _g._levels[0];
        _engine._frames(100);
        for (int i = 0; i < 8; i++)
        {
            _scroll _s = _g._scroll_platforms[i];
            // Odd lines store a negative speed at twice the rolled magnitude, so -speed/2 recovers
            // the rolled value: a stored -3 gives 1.5.
            float _speed = i % 2 == 0 ? _s._speed : -_s._speed / 2;
            Assert.InRange(_speed, _zone._speed_minimum, _zone._speed_maximum);
            // After 100 frames the line has moved -100 × speed in x, so it moves one speed unit
            // per frame against the sign of its speed: a speed of 0.01 gives -1.
            Assert.Equal(-100 * _s._speed, _s._line_obj.position.x, 0.001f);
            // The end platform on the side the line moves toward must sit within 2 units past x =
            // 0. That is index 0 when speed is positive and index 14 otherwise.
            Assert.InRange(_s._speed > 0 ? -_s._objs[0].position.x : _s._objs[14].position.x, 0, 2);
            for (int e = 1; e < 15; e++)
            {
                // This is the edge-to-edge gap: the distance between centers minus each platform's
                // half width, taken from its renderer bounds.
                float _gap = _s._objs[e].position.x - _s._objs[e - 1].position.x - _scene._half(_s._objs[e]) - _scene._half(_s._objs[e - 1]);
                Assert.InRange(_gap, _zone._distance_minimum - 0.001f, _zone._distance_maximum + 0.001f);
            }
        }
    }

    [Fact]
    public void _leaving_the_camera_range_on_either_side_ends_the_game()
    {
        // One position lies just below and one just above the allowed camera x range, and each
        // gets a fresh scene.
        foreach (float _x in new[] { -0.1f, 2.1f })
        {
            _generate_stage _g = _scene._load();
            _engine._frames(5);
            Assert.False(_g._is_gameover);
            Camera.main.transform.position = new Vector3(_x, 4, -5);
            _engine._frames(1);
            Assert.True(_g._is_gameover);
        }
    }

    [Fact]
    public void _hits_within_two_seconds_raise_the_combo_and_a_later_one_resets_it()
    {
        _scene._load();
        _example._run("_add_score");
        // A second hit with no time passing makes the total 30. The value is the text after the
        // first 6 characters of the reply's second space-separated word.
        Assert.Equal("30", _example._run("_add_score").Split(' ')[1].Substring(6));
        Assert.Equal(1, _scene._ui._combo.fillAmount, 0.05f);
        // Waiting past 2 seconds empties the combo bar, so the next hit only takes the score from
        // 30 to 40.
        _engine._seconds(2.1f);
        Assert.Equal(0, _scene._ui._combo.fillAmount, 0.01f);
        _example._run("_add_score");
        Assert.Equal("40", _scene._ui._score[1].text);
        // With _hidden_combo set, the bar stays at 0.5 while the score still rises, to 60.
        _generate_stage.instance._hidden_combo = true;
        _scene._ui._combo.fillAmount = 0.5f;
        _example._run("_add_score");
        Assert.Equal("60", _scene._ui._score[0].text);
        Assert.Equal(0.5f, _scene._ui._combo.fillAmount);
    }

    [Fact]
    public void _the_next_zone_loads_at_its_score_and_the_last_zone_never_advances()
    {
        _generate_stage _g = _scene._load();
        _stage_control _zone = _g._levels[1];
        // Four hits reach zone 1's score. The player is hidden while the zone changes.
        for (int i = 0; i < 4; i++)
        {
            _example._run("_add_score");
        }
        Assert.False(_Player.instance.gameObject.activeSelf);
        GameObject _particles = GameObject.Find("_Part_Change_Z(Clone)");
        Assert.Equal(_zone._color_zone, _particles.GetComponent<ParticleSystem>().startColor);
        Assert.Contains(_audio_control.instance._zone_clip, _audio_control.instance.GetComponent<AudioSource>()._played);
        // The ambient light keeps zone 0's color at first and switches by 1.5 seconds.
        Assert.Equal(_g._levels[0]._color_zone, RenderSettings.ambientLight);
        _engine._seconds(1.5f);
        Assert.Equal(_zone._color_zone, RenderSettings.ambientLight);
        Assert.Equal(_zone._color_zone, _scene._ui._T_new_zone_level.color);
        Assert.Equal("_new_level", _scene._ui._new_zone_level._state);
        foreach (_scroll _s in _g._scroll_platforms)
        {
            Assert.Contains(_s._objs[0].GetComponent<Renderer>().material, _zone._platforms_style.SelectMany(_p => _p._materials));
            Assert.InRange(_scene._rolled_speed(_s), _zone._speed_minimum, _zone._speed_maximum);
        }
        // The player is back but everything stays stopped for one more second. Within the next 3
        // seconds the particle object is destroyed, so its Unity null check is false.
        Assert.True(_g._stopall && _Player.instance.gameObject.activeSelf);
        _engine._seconds(1f);
        Assert.False(_g._stopall);
        _engine._seconds(3f);
        Assert.False(_particles);

        // Five more hits reach zone 2, the last zone, so a further hit leaves the player shown.
        for (int i = 0; i < 5; i++)
        {
            _example._run("_add_score");
        }
        _engine._seconds(3f);
        Assert.Equal(_g._levels[2]._color_zone, RenderSettings.ambientLight);
        _example._run("_add_score");
        Assert.True(_Player.instance.gameObject.activeSelf);
    }

    [Fact]
    public void _a_hidden_line_stops_moves_away_per_the_zone_and_is_rebuilt()
    {
        _generate_stage _g = _scene._load();
        _engine._frames(30);
        _scroll _s = _g._scroll_platforms[0];
        _example._run("_hidden 0");
        Assert.Equal(0, _s._speed);
        _engine._seconds(0.5f);
        Assert.InRange(_s._line_obj.position.z, -1f, -0.5f);
        _engine._seconds(0.6f);
        Assert.Equal(2.7f, _s._line_obj.position.z, 0.001f);
        Assert.NotEqual(0, _s._speed);
        Assert.All(_s._objs, _t => Assert.True(_t.gameObject.activeSelf));

        // Each hidden line reads the zone's effect when it is triggered: Down moves it to about y
        // = -1, and Up moves it to about y = 1.
        _g._levels[0]._hidden_effect = _hidden_line.Down;
        _example._run("_hidden 1");
        _g._levels[0]._hidden_effect = _hidden_line.Up;
        _example._run("_hidden 2");
        _engine._seconds(0.5f);
        Assert.InRange(_g._scroll_platforms[1]._line_obj.position.y, -1.1f, -0.9f);
        Assert.InRange(_g._scroll_platforms[2]._line_obj.position.y, 0.9f, 1.1f);
        // After game over, a hidden line is not restarted, so its speed stays 0.
        _example._run("_gameover");
        _engine._seconds(1f);
        Assert.Equal(0, _g._scroll_platforms[1]._speed);
    }

    [Fact]
    public void _a_bouncing_platform_dips_and_comes_back_where_the_zone_allows_it()
    {
        _generate_stage _g = _scene._load();
        _engine._frames(60);
        Transform _t = _g._scroll_platforms[0]._objs[7];
        float _x = _t.localPosition.x;
        // The platform dips to about -0.045 at 0.24 seconds and is back at 0 by 0.54 seconds, with
        // its local x unchanged.
        _g._bouncing_platform(_t);
        _engine._seconds(0.24f);
        Assert.InRange(_t.position.y, -0.05f, -0.04f);
        _engine._seconds(0.3f);
        Assert.Equal(0, _t.position.y, 0.005f);
        Assert.Equal(_x, _t.localPosition.x, 0.0001f);
        // With the zone flag off, the same call leaves the platform in place.
        _g._levels[0]._on_touch_bouncing_platform = false;
        _g._bouncing_platform(_t);
        _engine._seconds(0.2f);
        Assert.Equal(0, _t.position.y, 0.005f);
    }

    [Fact]
    public void _the_last_available_platform_can_enter_a_line()
    {
        // Seed 3 fixes the random picks so that element 49 of style 2's pool ends up active in a
        // line.
        Random.InitState(3);
        _generate_stage _g = _scene._load();
        Assert.True(_g._platforms_list[2]._platform[49].activeSelf);
    }
}
