// The start: it does the engine's part. It builds the scene that the editor would hold, loads it,
// then turns each typed line "<method> [int]" into the call that a button makes on
// _generate_stage.instance, and "wait <seconds>" into frames; after each line it prints the screen.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using AdsManagerAPI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class _example
{
    /// <summary>
    /// Loads the scene and prints its first screen, then runs each line of standard input and
    /// prints either the new screen or an error line; the loop stops when ReadLine returns null at
    /// end of input.
    /// </summary>
    public static void Main()
    {
        _load();
        Console.WriteLine(_screen());
        string _line;
        while ((_line = Console.ReadLine()) != null)
        {
            Console.WriteLine(_run(_line));
        }
    }

    /// <summary>
    /// The builder must be registered under "_game" before LoadScene, or LoadScene cannot find it.
    /// The bundle identifier is set first because the rate button's printed link includes it.
    /// </summary>
    public static void _load()
    {
        Application.bundleIdentifier = "com.zones.lines";
        _engine._scenes["_game"] = _build_scene;
        SceneManager.LoadScene("_game");
    }

    public static string _run(string _line)
    {
        string[] _w = _line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            if (_w.Length > 0 && _w[0] == "wait")
            {
                // Seconds become whole frames of 0.02 s, so "wait 2.1" runs 105 frames; a "wait"
                // with no number fails on _w[1] and comes back as an error line.
                _engine._seconds(float.Parse(_w[1], CultureInfo.InvariantCulture));
            }
            else if (_w.Length > 0)
            {
                // A click comes within a running frame.
                _engine._frames(1);
                // Only a public instance method with exactly this name is called; an unknown name
                // gives the "no call" error.
                MethodInfo _m = typeof(_generate_stage).GetMethod(_w[0], BindingFlags.Public | BindingFlags.Instance) ?? throw new MissingMethodException("no call " + _w[0]);
                // Each parameter takes the next word, parsed as an int and converted to the
                // parameter's type, so "_move_item_hud 2 1" passes 2 and 1. A missing word gives
                // the parameter's default, or an error if it has none; extra words are ignored.
                object[] _args = _m.GetParameters().Select((_p, i) => i + 1 < _w.Length ? Convert.ChangeType(int.Parse(_w[i + 1]), _p.ParameterType) : _p.DefaultValue).ToArray();
                // A method that returns an IEnumerator is a coroutine, and its body runs only once
                // it is started on the instance; a void method returns null and has already run.
                if (_m.Invoke(_generate_stage.instance, _args) is IEnumerator _routine)
                {
                    _generate_stage.instance.StartCoroutine(_routine);
                }
            }
        }
        catch (Exception _e)
        {
            // Invoke wraps whatever the called method throws, so the inner exception gives the
            // real message.
            return "error: " + (_e.InnerException ?? _e).Message;
        }
        return _screen();
    }

    /// <summary>
    /// Builds the status line used by Main and the tests: the indexes of active sections joined by
    /// commas (for example "5" at home), the first score and best texts, money, new coins, the
    /// ambient light to two decimals, and the banner. The invariant culture keeps the decimal point
    /// a dot.
    /// </summary>
    public static string _screen()
    {
        _UI_Control _ui = _generate_stage.instance.GetComponent<_UI_Control>();
        Color _a = RenderSettings.ambientLight;
        return string.Format(CultureInfo.InvariantCulture, "sections={0} score={1} best={2} money={3} coins={4} ambient={5:0.##},{6:0.##},{7:0.##} banner={8}",
            string.Join(",", Enumerable.Range(0, _ui._sections.Length).Where(i => _ui._sections[i].activeSelf)),
            _ui._score[0].text, _ui._best_score[0].text, _ui._money.text, _ui._new_money.text, _a.r, _a.g, _a.b,
            AdsManager.Instance._banner ? "on" : "off");
    }

    // The scene: the game object, the player, the camera, the start platform, the background, the UI,
    // three platform prefabs of different widths and three zones that use all of them.
    public static void _build_scene()
    {
        // Prefab i is 0.6 + 0.4·i wide (0.6, 1.0 and 1.4) and is inactive, so it gets no frame
        // calls.
        GameObject[] _prefabs = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            _prefabs[i] = _renderer("_Platform_" + i, false).gameObject;
            _prefabs[i].GetComponent<Renderer>().bounds.size = new Vector3(0.6f + 0.4f * i, 0.2f, 0.6f);
        }
        Color[] _colors = { new Color(0.1f, 0.8f, 1f), new Color(1f, 0.5f, 0.1f), new Color(0.7f, 0.2f, 1f) };
        _stage_control[] _levels = new _stage_control[3];
        // Zone z loads at 100·z² points (0, 100, 400), gives 10·(z+1) points per platform, and
        // rolls speeds between 0.01+0.01z and 0.03+0.01z. Zones 0 and 2 bounce, and zones 0, 1 and
        // 2 hide lines Back, Down and Random.
        for (int z = 0; z < 3; z++)
        {
            _levels[z] = new _stage_control
            {
                _color_zone = _colors[z],
                _score_to_load_this_zone = 100 * z * z,
                _platform_score = 10 * (z + 1),
                _speed_minimum = 0.01f + 0.01f * z,
                _speed_maximum = 0.03f + 0.01f * z,
                _distance_minimum = 0.1f,
                _distance_maximum = 0.5f,
                _on_touch_bouncing_platform = z != 1,
                _hidden_effect = z == 2 ? _hidden_line.Random : (_hidden_line)z,
                _platforms_style = _prefabs.Select(_p => new _platform_style
                {
                    _prefab = _p,
                    _materials = new[] { new Material { name = _p.name + "_" + z + "a" }, new Material { name = _p.name + "_" + z + "b" } }
                }).ToArray()
            };
        }

        // These components share one object because _items, _audio_control and _screen reach each
        // other through GetComponent on it.
        GameObject _game = new GameObject("_Game");
        _generate_stage _stage = _game.AddComponent<_generate_stage>();
        _stage._levels = _levels;
        _stage._start_platform = _renderer("_Start_Platform", true).gameObject;
        _stage._dead_out_camera = true;
        _UI_Control _ui = _game.AddComponent<_UI_Control>();
        _items _it = _game.AddComponent<_items>();
        _game.AddComponent<AudioSource>();
        _audio_control _audio = _game.AddComponent<_audio_control>();
        _audio._zone_clip = new AudioClip { name = "_change_zone" };
        _audio._attempt_clip = new AudioClip { name = "_new_attempt" };

        GameObject _player = new GameObject("_Player");
        _Player _p = _player.AddComponent<_Player>();
        _player.AddComponent<Rigidbody>();
        _p._anim = _player.AddComponent<Animator>();
        _p._cube = _renderer("_Cube", true).gameObject;
        _p._Character_Renderer = _renderer("_Character", false);
        _p._cube.transform.parent = _player.transform;
        _p._Character_Renderer.transform.parent = _player.transform;
        _player.transform.position = new Vector3(0, 0.5f, 0);
        new GameObject("Main Camera").AddComponent<Camera>().transform.position = new Vector3(1, 4, -5);
        _renderer("_Grid_Background", true);

        // Only section 5 starts active, so the first screen reads "sections=5".
        _ui._sections = Enumerable.Range(0, 6).Select(i => _object("_Section_" + i, i == 5)).ToArray();
        _ui._score = new[] { _text("_Score"), _text("_Score_Over") };
        _ui._best_score = new[] { _text("_Best"), _text("_Best_Over") };
        _ui._money = _text("_Money");
        _ui._new_money = _text("_New_Money");
        _ui._T_new_zone_level = _text("_T_New_Zone");
        _ui._new_zone_level = _object("_New_Zone", false).AddComponent<Animator>();
        _ui._new_attempt = _object("_New_Attempt", false).AddComponent<Animator>();
        _ui._n_record = _object("_New_Record", false);
        _ui._slow_screen = _object("_Slow_Effect", false);
        _ui._combo = _image("_Combo");
        _ui._combo_item = _image("_Combo_Item");
        _ui._items_gameplay = new[] { _image("_Item_Slowdown"), _image("_Item_x5"), _image("_Item_x10") };
        // Item icons start at x -1400, the position the tests expect for a hidden item.
        foreach (Image _item in _ui._items_gameplay)
        {
            _item.rectTransform.localPosition = new Vector3(-1400, 0, 0);
        }
        _ui._zone_colored = new Graphic[] { _ui._combo, _ui._score[0], _ui._best_score[1] };
        // Prices pair with buttons by index (slowdown 100, x5 150, x10 250, attempt 200), so both
        // arrays need the same length.
        _it._shop_buttons = new[] { "_Buy_Slowdown", "_Buy_x5", "_Buy_x10", "_Buy_Attempt" }.Select(_n => _object(_n, true).AddComponent<Button>()).ToArray();
        _it._prices = new[] { 100, 150, 250, 200 };
    }

    private static GameObject _object(string _name, bool _active)
    {
        GameObject _g = new GameObject(_name);
        _g.SetActive(_active);
        return _g;
    }

    private static Renderer _renderer(string _name, bool _active)
    {
        Renderer _r = _object(_name, _active).AddComponent<Renderer>();
        _r.material = new Material { name = _name };
        return _r;
    }

    private static Text _text(string _name) => _object(_name, true).AddComponent<Text>();

    private static Image _image(string _name) => _object(_name, true).AddComponent<Image>();
}
