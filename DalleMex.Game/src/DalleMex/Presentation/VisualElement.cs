/*
 * Keeps a static registry of visual elements, keyed first by scene name and then by GameObject
 * name, so that other code can look one up with Get. Each element registers when the game context
 * is ready and announces itself with a VisualElementCreatedEvent. It unregisters when it is
 * destroyed. Only the first element with a given name in a scene is stored; later duplicates are
 * logged and left out.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DalleMex.Presentation
{
    public class VisualElement : Behaviour
    {
        protected string _name;
        protected string _scene;
        
        /// <summary>
        /// Shared by all instances and created by the first Register call, so Get returns null
        /// before any element has registered.
        /// </summary>
        private static Dictionary<string, Dictionary<string, VisualElement>> _visualElements;
        
        public override void OnGameContextReady()
        {
            base.OnGameContextReady();
            _name = gameObject.name;
            _scene = gameObject.scene.name;
            
            // Registering before the event fires means listeners can already find this element
            // through Get.
            Register(this);
            EventAggregator.Trigger(new VisualElementCreatedEvent {Name = _name, Scene = _scene});
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Unregister(this);
        }

        private static void Register(VisualElement visualElement)
        {
            string scene = visualElement.gameObject.scene.name;
            string name = visualElement.gameObject.name;
            
            if (_visualElements == null)
            {
                _visualElements = new Dictionary<string, Dictionary<string, VisualElement>>();
            }

            if (!_visualElements.ContainsKey(scene))
            {
                _visualElements.Add(scene, new Dictionary<string, VisualElement>());  
            }
            
            // The first registration wins, so a duplicate name leaves the earlier element in
            // place.
            if (_visualElements[scene].ContainsKey(name))
            {
                Log.Warning($"Duplicate {nameof(VisualElement)} detected: {name} in: {scene}");
            }
            else
            {
                _visualElements[scene].Add(name, visualElement);
            }
        }

        private static void Unregister(VisualElement visualElement)
        {
            string scene = visualElement.gameObject.scene.name;
            
            // Nothing to remove if the registry, the scene name or the scene's entry is missing.
            if (_visualElements == null || scene == null || !_visualElements.ContainsKey(scene))
            {
                return;
            }
            
            // Only the registered element leaves; destroying an ignored duplicate keeps it.
            VisualElement registered;
            if (_visualElements[scene].TryGetValue(visualElement.gameObject.name, out registered) && registered == visualElement)
                _visualElements[scene].Remove(visualElement.gameObject.name);
        }

        public static VisualElement Get(string scene, string name)
        {
            // Returns null, rather than throwing, when the registry, the scene or the name is
            // absent.
            return _visualElements != null && _visualElements.ContainsKey(scene) ? _visualElements[scene].ContainsKey(name) ? _visualElements[scene][name] : null : null;
        }
    }
}
