/*
 * Shows one weapon stat as a name and a formatted value, using one of three value formats.
 */
using DalleMex.Game;
using DalleMex.Game.Utils;
using TMPro;
using UnityEngine;

namespace DalleMex.Presentation
{
    public class WeaponStatBehaviour : MonoBehaviour
    {
        public TextMeshProUGUI NameText;
        public TextMeshProUGUI ValueText;
        
        private StatData _statData;
        
        public void SetData(StatData statData)
        {
            _statData = statData;
            
            NameText.text = statData.Definition.name;
            ValueText.text = statData.Value.ToFormattedString();

            if (_statData.Definition.percentage_by_default)
            {
                // A percentage-by-default stat holds a fraction: 0.25 is multiplied to 25 before
                // formatting and then gets a % sign.
                ValueText.text = (statData.Value * 100).ToFormattedString() + "%";
            }
            else if(_statData.IsPercentage)
            {
                // Other percentage stats keep their raw value and get a leading plus, so 5 is
                // shown as "+" followed by its formatted value and "%".
                ValueText.text = "+" + ValueText.text + "%";
            }
        }
    }
}
