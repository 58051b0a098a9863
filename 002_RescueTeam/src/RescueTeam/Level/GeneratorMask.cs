/*
 * Keeps a 137 by 77 texture on this renderer's material under "_Mask". The texture is opaque white
 * except around active visibility areas. Activate and deactivate events update the set of active
 * areas, skipping those in exceptionAreas, and every change repaints the whole texture. The
 * repaint resets it to white, then stamps a circle for each area. World coordinates map to pixels
 * at 10 pixels per unit, with world origin at the texture's middle pixel. Each circle is fully
 * clear in its inner 30% of radius and grows more opaque toward the edge. Where circles overlap,
 * the lower alpha is kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Belmera.Common.Events;
using Belmera.Game.LevelObject.Components.Common.Areas;
using Belmera.Game.LevelObject.Components.VisibilityArea;
using Belmera.Utils.Singleton;
using UnityEngine;


namespace RescueTeam.Level {
    internal class GeneratorMask : MonoBehaviour
    {
	    SpriteMask _spriteMask;
    	SpriteRenderer _spriteRenderer;

    	private HashSet<VisibilityAreaComponent> _activeVisibilityAreaComponents;

    	Texture2D _maskTexture;

    	int _width;
    	int _high;

    	/// <summary>
    	/// Integer division gives offsets of 68 and 38, so world origin lands on pixel (68, 38).
    	/// </summary>
    	int _offsetX;
    	int _offsetY;

   	    /// <summary>
   	    /// Set but never read.
   	    /// </summary>
   	    float _maskThreshold = 2;
   	    Material _material;
   	    
   	    [SerializeField]
   	    private List<VisibilityAreaComponent> exceptionAreas;

   	    /// <summary>
   	    /// The texture is sized and filled white before the listener is added, so the first event
   	    /// draws onto an initialized texture.
   	    /// </summary>
   	    void Awake ()
    	{
   	        _width = 137;
   	        _high = 77;
   	        
    	    _offsetX = (int) Mathf.Round(_width / 2);
    	    _offsetY = (int) Mathf.Round(_high / 2);
    	    
            _maskTexture = new Texture2D(_width, _high);
            SetTextureMask ();

            _activeVisibilityAreaComponents = new HashSet<VisibilityAreaComponent>();

            SceneSingleton<EventManager>.Instance.AddEventListener<VisibilityAreComponentEvent>(OnVisibilityArea);
            
            _material = GetComponent<Renderer>().material;
            _material.SetTexture("_Mask", _maskTexture);
   	    }

    	void SetTextureMask()
    	{
    	    // One white colour per pixel: 137 * 77 = 10549 entries.
    	    var colorArr = Enumerable.Repeat(Color.white, _width * _high).ToArray();
            _maskTexture.SetPixels(colorArr);
            _maskTexture.Apply();
        }

    	private void OnVisibilityArea(VisibilityAreComponentEvent baseEvent)
        {
            switch (baseEvent.EventSubtype)
            {
                case VisibilityAreComponentEventType.Activate:
                {
                    if (exceptionAreas.Contains(baseEvent.Target))
                    {
                        return;
                    }
                    // The HashSet ignores a repeated activation, and removing an area that is not
                    // present does nothing.
                    _activeVisibilityAreaComponents.Add(baseEvent.Target);
                    break;
                }
                case VisibilityAreComponentEventType.Diactivate:
                    _activeVisibilityAreaComponents.Remove(baseEvent.Target);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            
            
            
            // Every event repaints all active areas from scratch.
            RedrawTexture(Color.clear, Color.white);
        }
        
        /// <summary>
        /// Redraw mask
        /// </summary>
        private void RedrawTexture(Color colorFrom, Color colorTo) {
            SetTextureMask();
            foreach (var visibilityArea in _activeVisibilityAreaComponents)
            {
            
                foreach (var area in visibilityArea.areas)
                {
                    // The area's local centre is rotated and moved by its transform; scale is not
                    // applied.
                    Vector3 areaCenter = visibilityArea.transform.rotation * area.AreaCenter + visibilityArea.transform.position;
                    // For example, a world x of 2.34 gives Round(23.4) = 23, plus 68, which is
                    // column 91.
                    int centerX = GetValueInPixels(areaCenter.x, _offsetX);
                    int centerY = GetValueInPixels(areaCenter.y, _offsetY);
                    // No offset is added to the radius: a radius of 1.5 units is 15 pixels.
                    int radius = GetValueInPixels(area.AreaRadius);
                
                    DrawArea(_maskTexture, centerX, centerY, radius, colorFrom, colorTo);
                }
            }	
            _maskTexture.Apply();
       
            _material.SetTexture("_Mask", _maskTexture);
        }
        
        int GetValueInPixels(float centerValue, int offset = 0) {
            return (int) (Mathf.Round(centerValue * 10)) + offset;
    	}

        /// <summary>
        /// Walks one quadrant, with x from 0 to r-1 and y up to the circle's edge, and mirrors each
        /// pixel into all four quadrants. A radius of 0 draws nothing. With r = 10, a pixel at
        /// distance 5 gets opacity 0.5 - 0.1 = 0.4, while one at distance 2 falls under 0.3r and
        /// stays fully clear.
        /// </summary>
        void DrawArea(Texture2D tex, int cx, int cy, int r, Color colorFrom, Color colorTo = new Color()) {
            Vector2 origin = new Vector2(0, 0);
            for (var x = 0; x <r; x = x + 1) {
                // For x = 6 and r = 10, the column reaches y = sqrt(100 - 36) = 8.
                var ySqrt = (int)Mathf.Ceil (Mathf.Sqrt (r * r - x * x));
                for (var y = 0; y <= ySqrt; ++y) {
                    var distance = Vector2.Distance(origin, new Vector2(x,y));
                    var colorOpacity = 1f;
                    if (distance/r - 0.3f >= 0f)
                    {
                        colorOpacity = distance/r - 0.1f;
                    }
                    else colorOpacity = 0f;
                    var color = new Color(colorOpacity, colorOpacity, colorOpacity, colorOpacity);

                    var fromX = cx + x;
                    var minusX = cx - x;
                    var fromY = cy + y;
                    var minusY = cy - y;

                    SetMaskPixel (tex, fromX, fromY, color);
                    SetMaskPixel (tex, minusX,  fromY, color);
                    SetMaskPixel (tex, fromX, minusY, color);
                    SetMaskPixel (tex, minusX, minusY, color);
                }
            }
        }

        /// <summary>
        /// Pixels outside the texture are skipped rather than wrapped to its far side, and where
        /// areas overlap the clearer pixel is kept.
        /// </summary>
        void SetMaskPixel(Texture2D tex, int x, int y, Color color) {
            if (x < 0 || y < 0 || x >= tex.width || y >= tex.height || tex.GetPixel(x, y).a <= color.a)
            {
                return;
            }
            tex.SetPixel (x, y, color);
        }
    }
}
