/*
 * Plain serializable data. Each _stage_control describes one zone: the score that loads it, the
 * points per platform, the speed and gap ranges, the bounce flag, the hidden-line effect, and the
 * platform prefabs with their materials. _scroll holds one moving line, with its object, its
 * current speed and the platforms on it.
 */
using UnityEngine;
using System.Collections.Generic;

// UMA ZONA DO JOGO.
[System.Serializable]
public class _stage_control
{
    public Color _color_zone; // COR DA ZONA
    public int _score_to_load_this_zone; // PONTOS PARA CARREGAR A ZONA
    public int _platform_score; // PONTOS POR PLATAFORMA
    public float _speed_minimum, _speed_maximum; // VELOCIDADE DAS LINHAS
    public float _distance_minimum, _distance_maximum; // DISTANCIA ENTRE PLATAFORMAS
    public bool _on_touch_bouncing_platform;
    public _hidden_line _hidden_effect;
    public _platform_style[] _platforms_style;
}

[System.Serializable]
public class _platform_style
{
    public GameObject _prefab;
    public Material[] _materials;
}

public enum _hidden_line
{
    Back,
    Down,
    Up,
    Random
}

[System.Serializable]
public class _platforms_list
{
    public GameObject _prefab;
    public List<GameObject> _platform;
}

[System.Serializable]
public class _platform_level_style
{
    public int[] _platform_num; // INDICES EM _platforms_list

    public _platform_level_style(int[] _platform_num)
    {
        this._platform_num = _platform_num;
    }
}

[System.Serializable]
public class _scroll
{
    public Transform _line_obj;
    public float _speed;
    public Transform[] _objs;

    public _scroll(Transform _line_obj, float _speed, Transform[] _objs)
    {
        this._line_obj = _line_obj;
        this._speed = _speed;
        this._objs = _objs;
    }
}
