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
}
