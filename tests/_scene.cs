using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The example's scene, loaded on a clean save with the given PlayerPrefs saved first.
public static class _scene
{
    public static _generate_stage _load(params (string _key, int _value)[] _prefs)
    {
        PlayerPrefs.DeleteAll();
        foreach (var _p in _prefs)
        {
            PlayerPrefs.SetInt(_p._key, _p._value);
        }
        _example._load();
        return _generate_stage.instance;
    }

    public static _UI_Control _ui => _generate_stage.instance.GetComponent<_UI_Control>();

    public static float _half(Transform _t) => _t.GetComponent<Renderer>().bounds.size.x / 2;

    // The speed rolled from the zone's range: zigzag lines going the other way run at -2x.
    public static float _rolled_speed(_scroll _s) => _s._speed > 0 ? _s._speed : -_s._speed / 2;
}
