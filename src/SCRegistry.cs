/*
 * Holds story-creator mode flags across the app. Setting playerMode true clears guidedWizard.
 * Reading isEditable outside player mode resets it to false. coverName is read-once: after setting
 * "x", the first read gives "x" and the next gives null.
 */
using UnityEngine;

public static class SCRegistry {
    private static bool _playerMode;
    private static bool _isEditable;
    public static bool guidedWizard;
    public static string _coverName;
    
    public static bool playerMode {
        get { return _playerMode; }
        set {
            if (value) guidedWizard = false;
            _playerMode = value;
        }
    }

    public static bool isEditable {
        get {
            if (_playerMode == false) _isEditable = false;
            return _isEditable;
        }
        set { _isEditable = value; }
    }

    public static string coverName
    {
        get
        {
            string _c = _coverName;
            _coverName = null;
            return _c;
        }
        set { _coverName = value; }
    }

    static SCRegistry() {
        _playerMode = false;
        _isEditable = true;
        guidedWizard = true;
    }
}
