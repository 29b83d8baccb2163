/*
 * Builds and runs an endless stage of horizontal platform lines that scroll sideways while the
 * player hops from line to line. Awake creates the line transforms, fills a shared pool of
 * platform objects through _start_game, and loads the first level. _load_level picks the level
 * colour and the next score threshold, and _load_full clears every line, rebuilds the
 * available-platform list from the pool and deals 15 platforms to each line. FixedUpdate moves
 * each line by its speed and moves a platform that falls more than 2 units behind _Player_P to the
 * far end of its line. Scoring with combos advances levels, and game over either starts an attempt
 * countdown or ends the run; the _waiting and _stopall flags hold off recycling and line refills
 * while lines are rebuilt.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using AdsManagerAPI;


public class _generate_stage : MonoBehaviour
{

    /// <summary>
    /// Cached instance behind the instance property, filled lazily by a scene search.
    /// </summary>
    private static _generate_stage _instance;

    //* Config	
    public int _lines_in_screen = 8; // QUANTIDADE DE LINHAS NA TELA
    /// <summary>
    /// When true, consecutive lines alternate: one starts 5 units left of the player at the level
    /// speed, the next starts 5 units right and moves the opposite way at twice the speed.
    /// </summary>
    public bool _zigzag_lines = true; // LINHAS ZIGZAG
    /// <summary>
    /// Level configurations indexed by _play_level; the length also sizes _platform_level and marks
    /// the last level, which sets _score_to_new_load to -1.
    /// </summary>
    public _stage_control[] _levels; // NIVEIS 
    public GameObject _start_platform; // PLATAFORMA INICIAL.
    /// <summary>
    /// Platforms per line, which sizes each _scroll._objs array; recycling uses 14 as the last
    /// index. _play_level starts at -1 so that the first _load_level increments it to 0.
    /// </summary>
    private int _objects_in_line = 15, // OBJETOS POR LINHA G
    _play_level = -1; // QUAL NIVEL ESTÁ SENDO JOGADO

    /// <summary>
    /// One entry per distinct platform prefab, holding its 50 pooled instances; _platform_level
    /// stores indexes into this list.
    /// </summary>
    [HideInInspector] public List<_platforms_list> _platforms_list; // LISTA DE PLATAFORMAS
    /// <summary>
    /// For each level, the indexes into _platforms_list of the prefabs it uses, in the same order
    /// as that level's _platforms_style.
    /// </summary>
    [HideInInspector] public _platform_level_style[] _platform_level; // ESTILO POR NIVEIS
    /// <summary>
    /// One _scroll per visible line: the line transform, its speed and its platforms in order. With
    /// positive speed, index 0 is recycled and moved past the last index; with negative speed, the
    /// reverse.
    /// </summary>
    [HideInInspector] public List<_scroll> _scroll_platforms; 
    /// <summary>
    /// Reference point for where new lines spawn and for the 2-unit recycle distance; reset to the
    /// origin on a full retry.
    /// </summary>
    [HideInInspector] public Vector3 _Player_P; // POSIÇÃO DO PLAYER
    [HideInInspector] public bool _is_gameover; // FIM DE JOGO
    /// <summary>
    /// While true, finished hide animations do not refill their line and item HUD slides jump to
    /// their end.
    /// </summary>
    [HideInInspector] public bool _stopall; // PARAR TUDO.
    /// <summary>
    /// Parent transforms for the lines, created once in _create_lines_parent with one per
    /// _lines_in_screen.
    /// </summary>
    private Transform[] _lines; // LINHAS DE PLATAFORMAS
    /// <summary>
    /// Zigzag toggle; reset to false on every non-start load so the first line again starts on the
    /// left at positive speed.
    /// </summary>
    private bool _last_line_up_dir; // DIREÇÃO DAS LINHAS
    /// <summary>
    /// Z of the most recently generated line. Each new line sits 0.3 further, so a line refilled
    /// after hiding goes behind the others. Reset to 0 on reload.
    /// </summary>
    private float _last_z; // POSIÇÃO EM Z 
    /// <summary>
    /// While true, FixedUpdate still moves lines but skips recycling their platforms.
    /// </summary>
    private bool _waiting; // ESPERANDO TERMINAR O SETUP DE NOVO NIVEL.
    private GameObject _background;
    private int _score_player; // PONTOS ATUAIS DO PLAYER
    private Transform _platform_parent; // PARENT DE TODOS OS PLATAFORMAS
    /// <summary>
    /// Time.time deadline; a platform scored before it extends the combo.
    /// </summary>
    private float _T_Combo; // TEMPO DO COMBO
    private float _combo_time = 2f; // DURAÇÃO DO COMBO
    private float _pause_time; // Tempo de pausa do jogo
    /// <summary>
    /// Score at which the next level loads, or -1 on the last level.
    /// </summary>
    private int _score_to_new_load; // PRÓXIMO NIVEL A CARREGAR
    [HideInInspector] public int _player_money; // DINHEIRO DO PLAYER
    /// <summary>
    /// When true, FixedUpdate ends the game as soon as the player's x leaves the range from camera
    /// x minus 2 to camera x.
    /// </summary>
    public bool _dead_out_camera;
    private int _combo_X = 1;
    /// <summary>
    /// When true, the combo bar coroutine is neither started nor reset.
    /// </summary>
    public bool _hidden_combo; // MOSTRAR A BARRA DE COMBO
    /// <summary>
    /// Item multiplier set by _add_item_combo; it returns to 1 after 10 seconds or on a full retry.
    /// </summary>
    [HideInInspector] public int _item_combo = 1; // COMBO COM ITEM
    public bool _combo_system = true; // TIMER DO COMBO
    /// <summary>
    /// While true, new lines get half speed and the combo bar drains over twice as long.
    /// </summary>
    [HideInInspector] public bool _using_slow_time;

    //* COMEÇO 

    private void Start()
    {

        AdsManager.Instance.ShowBanner();
        // SETUP INICIAL
        if (!PlayerPrefs.HasKey("_slowdown"))
        {
            // Only on first run, when the _slowdown key is absent, are all saved counters, the
            // best score and the money seeded with 0.
            PlayerPrefs.SetInt("_slowdown", 0);
            PlayerPrefs.SetInt("_attemp", 0);
            PlayerPrefs.SetInt("_combo_x5", 0);
            PlayerPrefs.SetInt("_combo_x10", 0);
            PlayerPrefs.SetInt("_best_score", 0);
            PlayerPrefs.SetInt("_money", 0);
        }
    }

    /// <summary>
    /// Returns the cached instance, or searches the scene with FindObjectOfType when nothing is
    /// cached or the cached object was destroyed (Unity's overloaded bool test); the result is null
    /// if none exists.
    /// </summary>
    public static _generate_stage instance
    {
        get
        {
            if (!_instance)
            {
                _instance = FindObjectOfType(typeof(_generate_stage)) as _generate_stage;
            }
            return _instance;
        }
    }

    /// <summary>
    /// Order matters: _create_lines_parent must run before _load_level, because _generate_ALL_lines
    /// writes into _lines. _start_game must also run before it, because _load_platforms_level reads
    /// _platform_level, which _instantiate_platforms fills.
    /// </summary>
    private void Awake()
    {
        // PEGAR O DINHEIRO
        _player_money = PlayerPrefs.GetInt("_money");
        GetComponent<_UI_Control>()._update_money(_player_money);

        GetComponent<_items>()._check_shop_buttons();
        // The background may be absent; _load_full checks it for null before tinting it.
        _background = GameObject.Find("_Grid_Background");
        // CRIAR ARVORE DE LINHAS
        _create_lines_parent();

        // CONFIGURAÇÕES GERAIS
        _start_game();

        // CARREGAR PLATAFORMAS DE ACORDO C/ NIVEL.
        _load_level(true);
    }

    // CRIAR ARVORE DE LINHAS.
    private void _create_lines_parent()
    {
        _lines = new Transform[_lines_in_screen];
        for (int i = 0; i < _lines_in_screen; i++)
        {
            // Each line parent starts at the origin; _generate_lines sets its real z later.
            GameObject _line = new GameObject();
            _line.transform.position = new Vector3(0, 0, 0);
            _line.name = "Line";
            _lines[i] = _line.transform;
        }
    }

    /// <summary>
    /// Turns off player gravity until _play_game runs, resets the score, sizes _platform_level to
    /// one entry per level and builds the platform pool.
    /// </summary>
    private void _start_game()
    {
        // PAUSAR JOGADOR.
        _Player.instance.GetComponent<Rigidbody>().useGravity = false;
        _update_UI_Best_Score(PlayerPrefs.GetInt("_best_score"));
        _score_player = 0;
        _update_UI_Score();
        _platform_level = new _platform_level_style[_levels.Length];
        _instantiate_platforms();
    }

    /// <summary>
    /// Advances _play_level unless _sum_level is false, which an attempt uses to replay the current
    /// level. At start it loads at once. Otherwise it hides the player, shows zone particles unless
    /// the game is over, and then loads either at once or after a delay.
    /// </summary>
    private void _load_level(bool _is_start = false, bool _sum_level = true)
    {
        if (_sum_level)
        {
            _play_level++;
        }

        Color _new_level_color = _levels[_play_level]._color_zone;
        if (!_is_start)
        {
            _Player.instance.transform.parent = null;
            _Player.instance._jump = true;
            _Player.instance.gameObject.SetActive(false);
            if (!_is_gameover)
            {
                _create_particles_zone(_Player.instance.transform.position, _new_level_color);
            }
        }

        // Example: with 3 levels, loading level 2 sets -1 so _add_score stops changing levels,
        // while loading level 0 takes its threshold from _levels[1]._score_to_load_this_zone.
        if (_play_level + 1 == _levels.Length)
        {
            _score_to_new_load = -1;
        }
        else
        {
            _score_to_new_load = _levels[_play_level + 1]._score_to_load_this_zone;
        }

        if (_is_start)
        {
            _load_full(_new_level_color, true);
        }
        else
        {
            // Set before any reload: _stopall keeps finished hide animations from refilling lines
            // mid-rebuild, _waiting blocks recycling, and _last_z restarts the line stack at z
            // 0.3.
            _last_line_up_dir = false;
            _stopall = true;
            _waiting = true;
            _last_z = 0;
            // Level 0 (a full retry) or a game over (an attempt) reloads immediately and restores
            // the rotation-only constraint; a normal level change goes through the delayed
            // _return_s.
            if (_play_level == 0 || _is_gameover)
            {
                _load_full(_new_level_color);
                _stopall = false;
                _Player.instance.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation;
            }
            else
            {
                StartCoroutine(_return_s(_new_level_color));
            }
        }

    }

    /// <summary>
    /// Spawns the zone-change particle prefab from Resources at the given point, turned -90 degrees
    /// on x and tinted with the new colour, and destroys it after 5 seconds.
    /// </summary>
    private void _create_particles_zone(Vector3 _po, Color _newcolor)
    {
        _audio_control.instance._change_zone();
        GameObject _gop = Instantiate(Resources.Load("_Part_Change_Z", typeof(GameObject)) as GameObject);
        _gop.transform.position = _po;
        _gop.transform.eulerAngles = new Vector3(-90, 0, 0);
        _gop.GetComponent<_particlecolor>()._update_color(_newcolor);
        Destroy(_gop, 5f);
    }

    /// <summary>
    /// Tints the player (for the character model only), ambient light, start platform, UI and
    /// background, puts the player back at the start and then rebuilds the lines. Lines are emptied
    /// before the available list is rebuilt, and refilled after it, so they draw only from the new
    /// level's platforms; _waiting is cleared last to resume recycling.
    /// </summary>
    private void _load_full(Color _newcolor, bool _is_start = false)
    {
        if (!_is_start)
        {
            _create_particles_zone(_start_platform.transform.position, _newcolor);
        }

        if (_Player.instance._is_character)
        {
            _Player.instance._Character_Renderer.material.SetColor("_EmissionColor", _newcolor);
        }
        RenderSettings.ambientLight = _levels[_play_level]._color_zone;
        _start_platform.GetComponent<Renderer>().material.SetColor("_EmissionColor", _newcolor);
        GetComponent<_UI_Control>()._update_colors(_newcolor);
        if (_background)
        {
            _background.GetComponent<Renderer>().material.SetColor("_Color", _newcolor);
        }
        _Player.instance.transform.position = new Vector3(0, 0.5f, 0f);
        _Player.instance.gameObject.SetActive(true);
        _Player.instance._anim.SetBool("Jump", true);
        // -2 makes the test i > _in_line + 1 in _control_distance true for every line index.
        _Player.instance._in_line = -2;

        // CONTROLE DE NIVEIS.
        if (_play_level > 0)
        {
            // The new-zone banner plays only from the second level on.
            GetComponent<_UI_Control>()._T_new_zone_level.color = _levels[_play_level]._color_zone;
            GetComponent<_UI_Control>()._new_zone_level.gameObject.SetActive(true);
            GetComponent<_UI_Control>()._new_zone_level.Play("_new_level", -1, 0f);
        }

        _reset_ALL_lines();

        _load_platforms_level(_play_level);

        _generate_ALL_lines();

        _waiting = false;
    }

    /// <summary>
    /// Delayed level change: waits 1.5 seconds, reloads, then waits another second before clearing
    /// _stopall.
    /// </summary>
    private IEnumerator _return_s(Color _newcolor)
    {
        yield return new WaitForSeconds(1.5f);
        _load_full(_newcolor);
        yield return new WaitForSeconds(1f);
        _stopall = false;
    }

    // CARREGAR PLATAFORMAS DE ACORDO C/ NIVEL
    private void _load_platforms_level(int _lev)
    {
        // Rebuilds the available list from scratch with every pooled instance of this level's
        // prefabs.
        _platform_available.Clear();
        _platform_available = new List<GameObject>();
        // Example: if the level's _platform_num is {0, 2}, the list receives the 50 instances of
        // entries 0 and 2, 100 objects, each given a random material from the matching style.
        for (int i = 0; i < _platform_level[_lev]._platform_num.Length; i++)
        {
            int _p = _platform_level[_lev]._platform_num[i];
            for (int e = 0; e < _platforms_list[_p]._platform.Count; e++)
            {
                _platforms_list[_p]._platform[e].GetComponent<Renderer>().material = _material_random(_platforms_list[_p]._platform[e], _lev);
                _platform_available.Add(_platforms_list[_p]._platform[e]);
            }
        }
    }

    /// <summary>
    /// Detaches every platform from every line, deactivates it, parents it back to the pool group
    /// and clears the line entries; it does not touch _platform_available, which
    /// _load_platforms_level rebuilds.
    /// </summary>
    private void _reset_ALL_lines()
    {
        for (int i = 0; i < _scroll_platforms.Count; i++)
        {
            for (int e = 0; e < _scroll_platforms[i]._objs.Length; e++)
            {
                _scroll_platforms[i]._objs[e].gameObject.SetActive(false);
                _scroll_platforms[i]._objs[e].parent = _platform_parent;
                _scroll_platforms[i]._objs[e] = null;
            }
        }
        _scroll_platforms.Clear();
    }

    /// <summary>
    /// Entries are added in line order because _generate_lines(i) indexes _scroll_platforms[i].
    /// </summary>
    private void _generate_ALL_lines()
    {
        for (int i = 0; i < _lines_in_screen; i++)
        {
            _lines[i].position = new Vector3(0, 0, 0);
            Transform[] _t = new Transform[_objects_in_line];
            _scroll _s = new _scroll(_lines[i], 0.0f, _t);
            _scroll_platforms.Add(_s);
            _generate_lines(i);
        }
    }

    /// <summary>
    /// Picks a speed between the current level's minimum and maximum, both included since they are
    /// floats.
    /// </summary>
    private float _speed_line()
    {
        return (Random.Range(_levels[_play_level]._speed_minimum, _levels[_play_level]._speed_maximum));
    }

    [HideInInspector] public List<GameObject> _platform_available; // PLATAFORMAS DISPONIVEIS

    // CRIAR LINHAS
    private void _generate_lines(int i)
    {
        // Default start is 5 units right of the player; the line gets its final speed only after
        // all 15 slots are filled.
        float _x = _Player_P.x + 5;
        float _z = _last_z + 0.3f;
        _last_z = _z;
        _scroll_platforms[i]._speed = 0;
        _lines[i].position = new Vector3(0, 0, _z);
        float _speed = _speed_line();

        if (_using_slow_time)
        {
            _speed /= 2;
        }

        // Example with player x 0 and speed s: one line starts at x -5 with speed s, the next at x
        // 5 with speed -2s, and then the pattern repeats.
        if (_zigzag_lines)
        {
            if (_last_line_up_dir)
            {
                _x = _Player_P.x + 5;
                _speed = -_speed * 2;
                _last_line_up_dir = false;
            }
            else
            {
                _last_line_up_dir = true;
                _x = _Player_P.x - 5;
            }
        }

        for (int e = 0; e < _objects_in_line; e++)
        {
            // Random.Range with ints excludes the upper bound, so any available platform can be
            // picked; the pool must hold at least the platforms a line takes (15), or the index
            // goes out of range.
            int _random = Random.Range(0, _platform_available.Count);
            // Removing the picked platform from the available list keeps any platform from sitting
            // on two lines; parenting it to the line makes it move with the line.
            Transform _t = _platform_available[_random].transform;
            _platform_available.RemoveAt(_random);
            _t.parent = _lines[i];
            _t.localPosition = new Vector3(_x, 0, 0);
            _t.gameObject.SetActive(true);
            _scroll_platforms[i]._objs[e] = _t;
        }

        _scroll_platforms[i]._speed = _speed;
    }
    // INSTANCIAS TODOS OS PLATAFORMAS.
    private void _instantiate_platforms()
    {
        // The pool parent sits far away at (-5000, -10000, 0), and every pooled instance starts
        // inactive at the world origin.
        GameObject _g = new GameObject();
        _g.name = "_Platform_Group";
        _g.transform.position = new Vector3(-5000, -10000, 0);
        _platform_parent = _g.transform;
        // For each level style, the prefab's existing pool is reused if one exists; otherwise a
        // new pool of 50 instances is created and its index recorded.
        for (int i = 0; i < _platform_level.Length; i++)
        {
            _platform_level[i] = new _platform_level_style(new int[_levels[i]._platforms_style.Length]);
            for (int e = 0; e < _levels[i]._platforms_style.Length; e++)
            {
                int _c = _check_style(_levels[i]._platforms_style[e]._prefab);
                if (_c == -1)
                {
                    _platforms_list _p = new _platforms_list();

                    _p._platform = new List<GameObject>();
                    _p._prefab = _levels[i]._platforms_style[e]._prefab;
                    // Each distinct platform prefab is pooled 50 times and shared by every level
                    // that uses it; the pool size must cover the platforms taken by all visible
                    // lines.
                    for (int c = 0; c < 50; c++)
                    {
                        GameObject _pro = Instantiate(_levels[i]._platforms_style[e]._prefab);
                        _pro.transform.parent = _g.transform;
                        _pro.transform.position = new Vector3(0, 0, 0);
                        // Stripping "(Clone)" makes instance names equal prefab names, which
                        // _material_random relies on to find the matching style.
                        _pro.name = _pro.name.Replace("(Clone)", string.Empty);
                        _p._platform.Add(_pro);
                        _pro.SetActive(false);
                    }
                    // The new entry's index is read before Add, so it equals its position in the
                    // list.
                    _c = _platforms_list.Count;
                    _platforms_list.Add(_p);
                }
                _platform_level[i]._platform_num[e] = _c;
            }
        }
    }

    // VERIFICA SE O PLATAFORMA EXISTE.
    private int _check_style(GameObject _go)
    {
        // Returns the index of the last pooled entry whose prefab matches, or -1; only entries
        // with at least one instance count.
        int _s = -1;
        for (int i = 0; i < _platforms_list.Count; i++)
        {
            if (_platforms_list[i]._platform.Count > 0 && _platforms_list[i]._prefab == _go)
            {
                _s = i;
            }
        }
        return _s;
    }
    //* MORTE DO PLAYER FORA DA CAMERA.
    private void _check_camera_dead()
    {
        Vector3 _cam = Camera.main.transform.position;
        Vector3 _player = _Player.instance.transform.position;
        // Example: with camera x 10, a player at x 7.5 gives 2.5, more than 2, and a player at x
        // 10.5 gives -0.5, less than 0; both end the game.
        if (_cam.x - _player.x > 2 || _cam.x - _player.x < 0)
        {
            _gameover();
        }
    }

    /// <summary>
    /// Line speed is subtracted from x once per physics step, not scaled by time, so a positive
    /// speed moves a line left by that many units each step.
    /// </summary>
    private void FixedUpdate()
    {
        if (_dead_out_camera && !_is_gameover)
        {
            _check_camera_dead();
        }

        for (int i = 0; i < _scroll_platforms.Count; i++)
        {
            // Lines with speed 0, such as hidden lines, are neither moved nor recycled.
            if (_scroll_platforms[i]._speed != 0)
            {
                Vector3 _child_position = _scroll_platforms[i]._line_obj.position;
                _child_position.x = _child_position.x - _scroll_platforms[i]._speed;
                _scroll_platforms[i]._line_obj.position = _child_position;
                if (!_waiting)
                {
                    _check_reset_go(i);
                }
            }
        }
    }

    // VERIFICA OS GAMEOBJECTS PARA RESETAR SUAS POSIÇOES.
    private void _check_reset_go(int i)
    {
        // At most one platform per line is recycled in each physics step.
        float _x = 0;
        int _len = _objects_in_line - 1;
        // Negative speed moves the line right: once the last platform is more than 2 units right
        // of the player, it is shifted to index 0 and placed left of the former first platform.
        if (_scroll_platforms[i]._speed < 0)
        {
            _x = _scroll_platforms[i]._objs[_len].position.x - _Player_P.x;
            if (_x > 2)
            {
                _waiting = true;
                Transform _last_go = _scroll_platforms[i]._objs[_len];
                Vector3 _last_pos = _scroll_platforms[i]._objs[_len].position;

                for (int e = _len; e > 0; e--)
                {
                    _scroll_platforms[i]._objs[e] = _scroll_platforms[i]._objs[e - 1];
                }
                _scroll_platforms[i]._objs[0] = _last_go;
                _last_pos.x = _position_platform(_scroll_platforms[i]._objs[1], _last_go, false);
                _last_go.position = _last_pos;

            }
        }
        else
        {
            // Positive speed: once platform 0 is more than 2 units left of the player, for example
            // at x -2.5 with the player at 0, it moves to the last index and is placed right of
            // the former last platform.
            _x = _Player_P.x - _scroll_platforms[i]._objs[0].position.x;
            if (_x > 2)
            {
                _waiting = true;
                Transform _last_go = _scroll_platforms[i]._objs[0];
                Vector3 _last_pos = _last_go.position;

                for (int e = 0; e < _len; e++)
                {
                    _scroll_platforms[i]._objs[e] = _scroll_platforms[i]._objs[e + 1];
                }
                _scroll_platforms[i]._objs[_len] = _last_go;
                _last_pos.x = _position_platform(_scroll_platforms[i]._objs[_len - 1], _last_go);
                _last_go.position = _last_pos;
            }
        }
        _waiting = false;
    }

    //* GAMEOVER
    public void _gameover()
    {
        // Detaches and hides the player and raises both stop flags; if an attempt item is in use
        // it starts the countdown, otherwise the run ends.
        _Player.instance.transform.parent = null;
        GetComponent<_UI_Control>()._n_record.SetActive(false);
        _is_gameover = true;
        _stopall = true;
        _Player.instance._jump = true;
        _Player.instance.gameObject.SetActive(false);

        // CONTROLE ATTEMPT.
        if (GetComponent<_items>()._use_attempt)
        {
            _add_attempt();
        }
        else
        {
            _fullgameover();
        }
    }

    /// <summary>
    /// Ends the run: saves a new best score, adds coins for this score and swaps gameplay section 0
    /// for results section 1.
    /// </summary>
    private void _fullgameover()
    {
        AdsManager.Instance.ShowBanner();
        AdsManager.Instance.ShowInterstitial();
        GetComponent<_UI_Control>()._new_attempt.gameObject.SetActive(false);
        _check_best_score(_score_player);
        _update_money(true);
        GetComponent<_UI_Control>()._stop_effects();
        GetComponent<_UI_Control>()._sections[0].SetActive(false);
        GetComponent<_UI_Control>()._sections[1].SetActive(true);

    }

    //* NOVO JOGO.
    public void _retry_full_game()
    {
        // Stops the hide animations by name, which works because _hidden starts them by name.
        AdsManager.Instance.HideBanner();
        // PLAYER
        StopCoroutine("_back_animation");
        StopCoroutine("_down_animation");
        StopCoroutine("_up_animation");
        _Player_P = new Vector3(0, 0, 0);
        _Player.instance._in_line = -2;
        GetComponent<_UI_Control>()._stop_effects();
        // GAME
        _is_gameover = true;
        _stopall = true;
        Time.timeScale = 1;
        GetComponent<_UI_Control>()._sections[2].SetActive(false);
        _last_z = 0;
        _item_combo = 1;

        // RESET LINES
        for (int i = 0; i < _lines.Length; i++)
        {
            // Each line returns its platforms to the available list and is refilled before the
            // full level reload below.
            _reset_full_line(i);
        }

        // RESET COMBO
        StopCoroutine("_combo_reset");
        GetComponent<_UI_Control>()._combo_item.enabled = false;
        _combo_X = 1;
        _score_player = 0;
        // Setting -1 makes _load_level increment to level 0 and take its immediate reload path.
        _play_level = -1;
        _using_slow_time = false;
        _load_level(false);

        GetComponent<_items>()._check_attempts();

        _update_UI_Score();

        // Stopping the slowdown skips its own restore step, so the pitch is reset to 1 at the end
        // of this method.
        StopCoroutine("_C_slowdown");

        GetComponent<_UI_Control>()._new_zone_level.gameObject.SetActive(false);
        GetComponent<_UI_Control>()._new_attempt.gameObject.SetActive(false);
        GetComponent<_UI_Control>()._sections[0].SetActive(true);
        GetComponent<_UI_Control>()._sections[1].SetActive(false);
        _Player.instance.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 0);
        _Player.instance.transform.position = new Vector3(0, 0.5f, 0);
        _Player.instance.gameObject.SetActive(true);
        _is_gameover = false;
        _stopall = false;
        _audio_control.instance.GetComponent<AudioSource>().pitch = 1f;
    }

    //* LINHAS ESCONDIDAS
    public void _hidden(int _s)
    {
        // Stops the line by zeroing its speed, then animates it away according to the level's hide
        // effect.
        _hidden_line _t = _levels[_play_level]._hidden_effect;
        _scroll_platforms[_s]._speed = 0;
        switch (_t)
        {
            case _hidden_line.Back:
                StartCoroutine("_back_animation", _s);
                break;
            case _hidden_line.Down:
                StartCoroutine("_down_animation", _s);
                break;
            case _hidden_line.Up:
                StartCoroutine("_up_animation", _s);
                break;
            case _hidden_line.Random:
                // Integer Random.Range excludes 3, so each of the three animations has an equal
                // chance.
                int _r = Random.Range(0, 3);
                if (_r == 0)
                {
                    StartCoroutine("_back_animation", _s);
                }
                else if (_r == 1)
                {
                    StartCoroutine("_down_animation", _s);
                }
                else
                {
                    StartCoroutine("_up_animation", _s);
                }
                break;
        }
    }

    private IEnumerator _back_animation(int _s)
    {
        Vector3 _p = _scroll_platforms[_s]._line_obj.position, _e = _p;
        _e.z -= 2;
        float elapsedTime = 0, _time_anim = 1;
        while (elapsedTime < _time_anim)
        {
            _scroll_platforms[_s]._line_obj.position = Vector3.Lerp(_p, _e, (elapsedTime / _time_anim));
            elapsedTime += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        if (!_is_gameover && !_stopall)
        {
            _reset_full_line(_s);
        }
    }

    private IEnumerator _down_animation(int _s)
    {
        Vector3 _p = _scroll_platforms[_s]._line_obj.position, _e = _p;
        _e.y -= 2;
        float elapsedTime = 0, _time_anim = 1;
        while (elapsedTime < _time_anim)
        {
            _scroll_platforms[_s]._line_obj.position = Vector3.Lerp(_p, _e, (elapsedTime / _time_anim));
            elapsedTime += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        if (!_is_gameover && !_stopall)
        {
            _reset_full_line(_s);
        }
    }

    private IEnumerator _up_animation(int _s)
    {
        Vector3 _p = _scroll_platforms[_s]._line_obj.position, _e = _p;
        _e.y += 2;
        float elapsedTime = 0, _time_anim = 1;
        while (elapsedTime < _time_anim)
        {
            _scroll_platforms[_s]._line_obj.position = Vector3.Lerp(_p, _e, (elapsedTime / _time_anim));
            elapsedTime += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        if (!_is_gameover && !_stopall)
        {
            _reset_full_line(_s);
        }
    }

    private void _reset_full_line(int _s, bool _create = true)
    {
        // Returns each platform to the available list, deactivates it and parents it back to the
        // pool group. With _create false the line is only emptied.
        for (int i = 0; i < _scroll_platforms[_s]._objs.Length; i++)
        {
            _platform_available.Add(_scroll_platforms[_s]._objs[i].gameObject);
            if (_scroll_platforms[_s]._objs[i] != null)
            {
                _scroll_platforms[_s]._objs[i].gameObject.SetActive(false);
                _scroll_platforms[_s]._objs[i].parent = _platform_parent;
                _scroll_platforms[_s]._objs[i] = null;
            }
        }

        if (_create)
        {
            _generate_lines(_s);
        }
    }

    private float _position_platform(Transform _t, Transform _go, bool _sum = true)
    {
        // The centre gap is the sum of both half widths plus a random spacing. Example: neighbour
        // at x 10 with width 2, moving platform width 4, spacing 0.5 gives 10 + 2 + 1 + 0.5 =
        // 13.5, or 10 - 3.5 = 6.5 when _sum is false.
        float x = 0,
              _x_old = _t.position.x,
              _dist_renderer = _go.GetComponent<Renderer>().bounds.size.x / 2,
              _old_dist = _t.GetComponent<Renderer>().bounds.size.x / 2;

        if (!_sum)
        {
            x = _x_old - _dist_renderer - _old_dist;
            x -= _random_distance(); // VALOR RANDOM
        }
        else
        {
            x = _x_old + _dist_renderer + _old_dist;
            x += _random_distance(); // VALOR RANDOM
        }
        return x;
    }

    private float _random_distance()
    {
        // Random spacing between the current level's minimum and maximum distance.
        return Random.Range(_levels[_play_level]._distance_minimum, _levels[_play_level]._distance_maximum);
    }

    private void _return_distance()
    {


    }

    //* PLATAFORMA ANDANDO DE NOVO.
    public void _bouncing_platform(Transform _t)
    {
        // A level flag decides whether a touched platform bounces.
        if (_levels[_play_level]._on_touch_bouncing_platform)
        {
            StartCoroutine(_b_platform(_t));
        }
    }

    private IEnumerator _b_platform(Transform _t)
    {
        // Dips 0.05 units over 0.25 seconds and rises back over the same time; x is refreshed from
        // the platform every frame so the line's sideways scroll is not undone.
        Vector3 _p = _t.position, _e = _p;
        _e.y -= 0.05f;
        float elapsedTime = 0, _time_anim = 0.25f;
        while (elapsedTime < _time_anim)
        {
            _e.x = _t.position.x;
            _p.x = _t.position.x;
            _t.position = Vector3.Lerp(_p, _e, (elapsedTime / _time_anim));
            elapsedTime += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        elapsedTime = 0;
        while (elapsedTime < _time_anim)
        {
            _e.x = _t.position.x;
            _p.x = _t.position.x;
            _t.position = Vector3.Lerp(_e, _p, (elapsedTime / _time_anim));
            elapsedTime += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
    }

    //* ITENS
    public void _slowdown()
    {
        // Started by name so _retry_full_game can stop it.
        StartCoroutine("_C_slowdown");
    }

    private void _pitch_l()
    {
        // The loop runs within one call, so the pitch ends at 0.5 (1 - 10 × 0.05); _pitch_h
        // likewise passes up to 1.5 and ends at 1.
        float _p = 1;
        for (int i = 0; i < 10; i++)
        {
            _p -= 0.05f;
            _audio_control.instance.GetComponent<AudioSource>().pitch = _p;
        }
    }
    private void _pitch_h()
    {
        float _p = 1;
        for (int i = 0; i < 10; i++)
        {
            _p += 0.05f;
            _audio_control.instance.GetComponent<AudioSource>().pitch = _p;
        }
        _audio_control.instance.GetComponent<AudioSource>().pitch = 1;
    }

    public void _control_distance()
    {
        // Packs platforms edge to edge, with no random spacing, on every line whose index is more
        // than one past the player's _in_line.
        _waiting = true;
        for (int i = 0; i < _scroll_platforms.Count; i++)
        {
            // Positive speed is packed forward from index 0, each platform placed right of its
            // predecessor; negative speed is packed backward from the second-to-last index, with
            // the last platform as anchor.
            if (i > _Player.instance._in_line + 1)
            {
                if (_scroll_platforms[i]._speed > 0)
                {
                    for (int e = 0; e < _scroll_platforms[i]._objs.Length; e++)
                    {
                        _del_all_distance(i, e);
                    }
                }
                else
                {
                    for (int e = _scroll_platforms[i]._objs.Length - 2; e >= 0; e--)
                    {
                        _del_all_distance(i, e);
                    }
                }
            }
        }
        _waiting = false;

    }

    private void _del_all_distance(int i, int _s)
    {
        // Index 0 stays in place as the anchor for lines moving left; every other platform moves
        // to its predecessor's x plus both half widths.
        if (_scroll_platforms[i]._speed > 0)
        {
            if (_s > 0)
            {
                Vector3 _p = _scroll_platforms[i]._objs[_s - 1].position;
                float _x = _scroll_platforms[i]._objs[_s].GetComponent<Renderer>().bounds.size.x / 2,
                _old_x = _scroll_platforms[i]._objs[_s - 1].GetComponent<Renderer>().bounds.size.x / 2;
                _p.x = _p.x + _x + _old_x;
                _scroll_platforms[i]._objs[_s].position = _p;
            }
        }
        else
        {
            // Places the platform left of its successor by the sum of both half widths.
            Vector3 _p = _scroll_platforms[i]._objs[_s + 1].position;
            float _x = _scroll_platforms[i]._objs[_s].GetComponent<Renderer>().bounds.size.x / 2,
            _old_x = _scroll_platforms[i]._objs[_s + 1].GetComponent<Renderer>().bounds.size.x / 2;
            _p.x = _p.x - _x - _old_x;
            _scroll_platforms[i]._objs[_s].position = _p;
        }
    }
    public IEnumerator _C_slowdown()
    {
        // Halves every line's speed for 30 seconds and then doubles it back; lines created
        // meanwhile were already halved in _generate_lines, so doubling restores them too.
        _pitch_l();
        _using_slow_time = true;
        GetComponent<_UI_Control>()._slow_effect(true);
        for (int i = 0; i < _scroll_platforms.Count; i++)
        {
            _scroll_platforms[i]._speed = _scroll_platforms[i]._speed / 2;
        }

        yield return new WaitForSeconds(30f);
        _pitch_h();
        for (int i = 0; i < _scroll_platforms.Count; i++)
        {
            _scroll_platforms[i]._speed = _scroll_platforms[i]._speed * 2;
        }
        GetComponent<_UI_Control>()._slow_effect(false);
        _using_slow_time = false;
    }

    //* PLATAFORMAS
    public void _add_score()
    {
        // VERIFICA O TIMEPO DO COMBO
        if (_combo_system)
        {
            // A platform scored before the deadline raises the combo by 1; otherwise the combo
            // restarts at 1. Each score pushes the deadline 2 seconds past the current time. With
            // _combo_system off, _combo_X stays as it is.
            if (_T_Combo >= Time.time)
            {
                //RESETA O TIMER DO ULTIMO COMBO
                if (!_hidden_combo)
                {
                    StopCoroutine("_reset_combo_time");
                    StartCoroutine("_reset_combo_time");
                }

                _T_Combo = Time.time + _combo_time;
                _combo_X += 1;
            }
            else
            {
                _T_Combo = Time.time + _combo_time;
                _combo_X = 1;
                if (!_hidden_combo)
                {
                    StopCoroutine("_reset_combo_time");
                    GetComponent<_UI_Control>()._combo.fillAmount = 0;
                }
            }
        }

        // Example: platform score 10, third hit inside the window (combo 3) and item multiplier 5
        // gives 10 × 3 × 5 = 150 points.
        int _n = _levels[_play_level]._platform_score * _combo_X;
        _n = _n * _item_combo;
        _score_player = _score_player + _n;
        _update_UI_Score();
        // VERIFICA SE É NOVO NIVEL.

        if (_score_to_new_load != -1 && _score_player >= _score_to_new_load)
        {
            _load_level(false);
        }
    }

    private void _update_UI_Score()
    {
        // The score is shown in two text fields.
        GetComponent<_UI_Control>()._score[0].text = _score_player.ToString();
        GetComponent<_UI_Control>()._score[1].text = _score_player.ToString();
    }

    private void _update_money(bool _gover = false)
    {
        if (_gover)
        {
            // Coins are score / 30 rounded, for example 89 points give 3 coins.
            int money = Mathf.RoundToInt(_score_player / 30f);
            GetComponent<_UI_Control>()._new_money.text = money.ToString();
            _player_money = _player_money + money;
        }
        GetComponent<_UI_Control>()._update_money(_player_money);
    }

    private void _check_best_score(int _scr)
    {
        // Only a strictly higher score is saved; it also updates the display and shows the record
        // marker.
        if (_scr > PlayerPrefs.GetInt("_best_score"))
        {
            PlayerPrefs.SetInt("_best_score", _scr);
            _update_UI_Best_Score(_scr);
            GetComponent<_UI_Control>()._n_record.SetActive(true);
        }
    }

    private void _update_UI_Best_Score(int _b)
    {
        GetComponent<_UI_Control>()._best_score[0].text = _b.ToString();
        GetComponent<_UI_Control>()._best_score[1].text = _b.ToString();
    }

    private void _add_attempt()
    {
        // Shows the attempt panel from its first frame; _waiting_time ends the run after 4 seconds
        // unless _stop_countown_attempt stops it first.
        GetComponent<_UI_Control>()._new_attempt.SetBool("_end", false);
        GetComponent<_UI_Control>()._new_attempt.gameObject.SetActive(true);
        GetComponent<_UI_Control>()._new_attempt.Play("_attempt_start", -1, 0f);
        StartCoroutine("_waiting_time");
    }

    public void _stop_countown_attempt()
    {
        // Accepting an attempt stops the countdown and any hide animations.
        StopCoroutine("_waiting_time");
        StopCoroutine("_back_animation");
        StopCoroutine("_down_animation");
        StopCoroutine("_up_animation");
        GetComponent<_UI_Control>()._new_attempt.SetBool("_end", true);

        _audio_control.instance._new_attempt();
        // Reloads the current level without advancing; _is_gameover is still true here, so the
        // reload is immediate and skips the player particles, and it is cleared afterwards.
        _load_level(false, false);
        _is_gameover = false;
        _Player.instance._in_line = -2;
        _Player.instance.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 0);
        _Player.instance.transform.position = new Vector3(0, 0.5f, 0);
        _Player.instance.gameObject.SetActive(true);
    }

    private IEnumerator _waiting_time()
    {
        // Waits 3 seconds, plays the panel's end state, waits 1 more second and ends the run.
        yield return new WaitForSeconds(3f);
        GetComponent<_UI_Control>()._new_attempt.SetBool("_end", true);
        yield return new WaitForSeconds(1f);
        _fullgameover();
    }

    public void _add_item_combo(int _c)
    {
        // Started by name so _retry_full_game can stop the 10-second reset.
        _item_combo = _c;
        StartCoroutine("_combo_reset");
    }

    private IEnumerator _combo_reset()
    {
        yield return new WaitForSeconds(10f);
        GetComponent<_UI_Control>()._combo_item.enabled = false;
        _item_combo = 1;
    }


    //* SHOP
    // RANDOM MATERIAL

    private Material _material_random(GameObject _g, int _lev)
    {
        // Returns a random material from the style whose prefab name equals the instance name; the
        // last match wins, and the result is null if none matches.
        Material _r = null;
        for (int i = 0; i < _levels[_lev]._platforms_style.Length; i++)
        {
            if (_levels[_lev]._platforms_style[i]._prefab.name == _g.name)
            {
                _r = _levels[_lev]._platforms_style[i]._materials[Random.Range(0, _levels[_lev]._platforms_style[i]._materials.Length)];
            }
        }
        return _r;
    }

    public void _open_shop()
    {
        GetComponent<_items>()._check_shop_buttons();
        // Opening the shop hides the results section after game over, or section 5 otherwise;
        // closing restores the same one and slides item icons back in.
        if (_is_gameover)
        {
            GetComponent<_UI_Control>()._sections[1].SetActive(false);
        }
        else
        {
            GetComponent<_UI_Control>()._sections[5].SetActive(false);
        }
        GetComponent<_UI_Control>()._sections[3].SetActive(true);
    }

    public void _close_shop()
    {
        GetComponent<_UI_Control>()._sections[3].SetActive(false);
        if (_is_gameover)
        {
            GetComponent<_UI_Control>()._sections[1].SetActive(true);
        }
        else
        {
            GetComponent<_UI_Control>()._sections[5].SetActive(true);
        }

        _load_items_hud();
    }

    // IR PARA O INICIO.
    public void _home()
    {
        // Reloads the active scene, which restarts every object in it.
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    public void _shop_discount(int _disc)
    {
        // Deducts the given price from the in-memory money and refreshes the money display and
        // shop buttons.
        _player_money = _player_money - _disc;
        GetComponent<_UI_Control>()._update_money(_player_money);
        GetComponent<_items>()._check_shop_buttons();
    }

    public void _play_game(int _iscube)
    {
        // Swaps section 4 for gameplay section 0, sets the chosen character, turns on the gravity
        // disabled in _start_game and shows owned items.
        AdsManager.Instance.HideBanner();
        GetComponent<_UI_Control>()._sections[4].SetActive(false);
        GetComponent<_UI_Control>()._sections[0].SetActive(true);
        _Player.instance._change_char(_iscube);
        _Player.instance.GetComponent<Rigidbody>().useGravity = true;
        _load_items_hud();
    }

    public void _start_Btn()
    {
        // Swaps section 5 for section 4.
        GetComponent<_UI_Control>()._sections[5].SetActive(false);
        GetComponent<_UI_Control>()._sections[4].SetActive(true);
    }

    public void _Rate_Btn()
    {
        Application.OpenURL("http://play.google.com/store/apps/details?id=" + Application.bundleIdentifier);
    }

    public void _load_items_hud()
    {
        // Each item with a count above zero gets its HUD icon slid in, at indexes 0, 1 and 2.
        if (GetComponent<_items>()._slowdown > 0)
        {
            StartCoroutine(_move_item_hud(0));
        }
        if (GetComponent<_items>()._combo_x5 > 0)
        {
            StartCoroutine(_move_item_hud(1));
        }
        if (GetComponent<_items>()._combo_x10 > 0)
        {
            StartCoroutine(_move_item_hud(2));
        }
    }

    public IEnumerator _move_item_hud(int _it, bool _hidden = false)
    {
        // Hidden icons move to x -1400 and ignore clicks; shown icons move to x -1010 and accept
        // clicks, over one second.
        if (_hidden)
        {
            GetComponent<_UI_Control>()._items_gameplay[_it].raycastTarget = false;
        }
        else
        {
            GetComponent<_UI_Control>()._items_gameplay[_it].raycastTarget = true;
        }
        Vector3 _p = GetComponent<_UI_Control>()._items_gameplay[_it].rectTransform.localPosition, _e = _p;
        if (_hidden)
        {
            _e.x = -1400;
        }
        else
        {
            _e.x = -1010;
        }
        float elapsedTime = 0, _time_anim = 1;
        while (elapsedTime < _time_anim)
        {
            // On game over or stop, elapsed time jumps to 1 so this frame places the icon at its
            // target and the loop ends.
            if (_is_gameover || _stopall)
            {
                elapsedTime = 1f;
            }
            GetComponent<_UI_Control>()._items_gameplay[_it].rectTransform.localPosition = Vector3.Lerp(_p, _e, (elapsedTime / _time_anim));
            elapsedTime += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
    }

    //* COMBO TEMPO
    private IEnumerator _reset_combo_time()
    {
        // Drains the combo bar from full to empty with SmoothStep over _combo_time, 2 seconds, or
        // 4 seconds in slow time; _add_score restarts it on each extended combo.
        GetComponent<_UI_Control>()._combo.fillAmount = 1;
        float _s = 1,
        _e = 0;

        float elapsedTime = 0, _time_anim = _combo_time;
        if (_using_slow_time)
        {
            _time_anim *= 2;
        }
        while (elapsedTime < _time_anim)
        {
            float _t = Mathf.SmoothStep(_s, _e, (elapsedTime / _time_anim));
            GetComponent<_UI_Control>()._combo.fillAmount = _t;
            elapsedTime += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

    }


}
