/*
 * Writes server messages to the Unity log and, once a text field is attached, also appends each
 * message as a new line on screen.
 */
using System;
using TMPro;
using UnityEngine;

namespace DalleMex.Server
{
    public class ServerLogger
    {
        private TextMeshProUGUI _onScreenText;

        public void AddScreenText(TextMeshProUGUI text)
        {
            _onScreenText = text;
        }

        public void Log(string text)
        {
            Debug.Log(text);
            if (_onScreenText != null)
            {
                _onScreenText.text += text + Environment.NewLine;
            }
        }
    }
}
