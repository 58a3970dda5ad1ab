/*
 * Runs the repaint mini-game: two stencil shapes and two paint colors are picked at random as
 * targets, the car drives onto a lifting platform, and the player places stencils on the back and
 * front outlines and sprays them until each cut-out is covered in the right color. Touch drags go
 * through Update, button taps through HandleClicks, and stencil callbacks through
 * HandleStencilPositioned and HandleStencils; all of them steer the tool tray by assigning
 * uiState, whose setter runs OnStateChanged. currentStencil is the shared cursor: 0 while the back
 * stencil is worked on, 1 for the front. The moving flag blocks taps while Entrance or
 * EndingSequence animate. When both stencils pass CheckOK, the baked textures go to the car and
 * the game either returns to the trouble list or loads the exit scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TrainingGarageRepaintUIManager : TrainingGarageGameManager {
    
    /// <summary>
    /// Fraction of a stencil's cut-out that must be covered before it counts as done.
    /// HandleStencils compares the reported completeness against it, and CheckOK compares pixel
    /// ratios against it. It is public and not readonly, so other code can change it at run time.
    /// </summary>
    public static float SPRAY_COMPLETION_TOLERANCE = 0.975f;

    /// <summary>
    /// Tint for the selected stencil button's border; STENCIL_BORDER_OFF tints all the others. Both
    /// are written to stencilBorders by HandleClicks, Update, HandleStencils and
    /// OutlineLastSelectedStencil.
    /// </summary>
    private static readonly Color STENCIL_BORDER_ON = new Color(1.0f/255.0f, 160.0f/255.0f, 221.0f/255.0f);
    private static readonly Color STENCIL_BORDER_OFF = new Color(145.0f/255.0f, 37.0f/255.0f, 3.0f/255.0f);

    /// <summary>
    /// Vertical positions of this tray object (g): SHOW_Y when a picker is open, HIDE_Y when no
    /// picker is open, and OUT_Y when the game ends and the tray slides away.
    /// </summary>
    private const float SHOW_Y = -2.55f;
    private const float HIDE_Y = -3.6f;
    
    private const float OUT_Y = -4.45f;
    
    /// <summary>
    /// Local x targets for the pointer: over the stencil tool, over the color tool, and off to the
    /// side when neither picker is open.
    /// </summary>
    private const float STENCIL_X = -0.5f;
    private const float COLOR_X = 0.5f;
    private const float OUT_X = -5.0f;
    
    /// <summary>
    /// Index 0 is painted on the back outline and index 1 on the front; Awake subscribes to the
    /// positioned and brush-released events of each.
    /// </summary>
    public TrainingGarageStencil[] stencils;

    public GameObject pointer;

    public GameObject colorPicker;
    
    public GameObject stencilPicker;
    
    public GameObject platform;
    public GameObject carAnchor;

    public ClickListener palette;
    
    public Transform stencilsOutlinesLocator;
    public SpriteRenderer stencilToolOutline;
    public SpriteRenderer eraserToolOutline;

    public SpriteRenderer colorToolFill;
    public SpriteRenderer colorToolOutline;
    
    public SpriteRenderer showCaseBack;
    public SpriteRenderer showCaseFront;
    
    public SpriteRenderer stencilOutlineBack;
    public SpriteRenderer stencilOutlineFront;

    /// <summary>
    /// stencilBorders, stencilButtons and stencilHints are indexed alike. Awake uses one index into
    /// both stencilButtons and stencilHints for each target, and a Stencil click highlights the
    /// border whose index equals the button's argument.
    /// </summary>
    public SpriteRenderer[] stencilBorders;
    public SpriteRenderer[] stencilButtons;
    public Sprite[] stencilHints;

    public Transform winFX;
    public Transform intermediateVFX;
    public Transform negativeVFX;
    public TextMesh percent;
    
    public AudioClip stencilSelected;
    public AudioClip toDo;
    public AudioClip footboardMove;

    public GameObject tutorialTap;
    public GameObject tutorialSwipe;
    public GameObject tutorialScratch;
    
    private enum UIState 
    {
        None,
        PickColor,
        PickStencil,
        Erase,
        Painting
    }
    
    /// <summary>
    /// Per stencil (0 back, 1 front): the last completeness reported and the color index it was
    /// sprayed with. The value -1 means not sprayed yet, and it never equals a target color.
    /// </summary>
    private float[] stencilCompletion = new float[2];
    private int[] stencilColors = new int[] { -1, -1 };

    /// <summary>
    /// Chosen once in Awake: the color index and the shape texture that each stencil must end up
    /// with.
    /// </summary>
    private int[] targetColors = new int[2];
    private Texture2D[] targetShapes = new Texture2D[2];

    /// <summary>
    /// What the player last picked for each stencil, restored whenever that stencil is shown again;
    /// lastColor starts at 0 for both.
    /// </summary>
    private int[] lastColor = new int[2];
    private Sprite[] lastStencil = new Sprite[2];

    private UIState _uiState;

    /// <summary>
    /// 0 while working on the back stencil, 1 for the front; Start moves straight to 1 when the
    /// back is prefilled.
    /// </summary>
    private int currentStencil = 0;
    /// <summary>
    /// -2 is only a start value. The setter accepts indices inside repaintColors and keeps the old
    /// value for anything else, such as -1.
    /// </summary>
    private int _selectedColor = -2;

    /// <summary>
    /// Every assignment, even of the same value, runs OnStateChanged, which moves the tray and the
    /// pointer.
    /// </summary>
    private UIState uiState {
        get {
            return _uiState;
        } set {
            _uiState = value;
            OnStateChanged();
        }
    }
    /// <summary>
    /// Assigning also tints the color tool's fill and outline. The handlers then cast the same
    /// index to TrainingGarage.StencilBrush and use it as the brush.
    /// </summary>
    private int selectedColor {
        get {
            return _selectedColor;
        } set {
            if(value < 0 || value >= TrainingGarageRegistry.repaintColors.Length)
                return;
            _selectedColor = value;
            colorToolFill.color = colorToolOutline.color = TrainingGarageRegistry.repaintColors[_selectedColor];
        }
    }

    /// <summary>
    /// moving blocks HandleClicks during animations. movingStencil is true while a stencil button
    /// is being dragged, and Update does nothing without it.
    /// </summary>
    private bool moving;
    private bool movingStencil;

    /// <summary>
    /// Cleared by a UserInteraction tap to end the palette pulsing loop in Entrance. currentStep
    /// remembers the last picker shown (PickColor or PickStencil); other states leave it unchanged.
    /// </summary>
    private bool waitForUserInteraction;
    private UIState currentStep;

    /// <summary>
    /// Last world position of the first touch. It keeps its value when the touch list is empty, so
    /// the release logic uses the last known point.
    /// </summary>
    private Vector2 tap = new Vector2();

    /// <summary>
    /// This component's own GameObject: tweens move it, and iTween's by-name callbacks are sent to
    /// it.
    /// </summary>
    private GameObject g;
    
    /// <summary>
    /// Renderer of the stencil button a drag started from, used to detect a release back over that
    /// button.
    /// </summary>
    private Renderer movedRenderer;
    
    private Animator winFXAni;

    private CarShadow shadow;

    /// <summary>
    /// Single slot read by SetPosition when the placement tween finishes; a second placement before
    /// then overwrites it.
    /// </summary>
    private Transform objectToPosition;
    private Vector3 targetPosition = new Vector3();
    
    /// <summary>
    /// Wires the event handlers and picks the targets before Start reads them.
    /// </summary>
    void Awake() {
        g = gameObject;
        foreach(var stencil in stencils) {
            stencil.OnStencilPositioned += HandleStencilPositioned;
            stencil.OnBrushReleased += HandleStencils;
        }
        
        if(palette != null)
            palette.OnElementClicked += HandleClicks;
        
        // Every ClickListener under this object sends taps to HandleClicks; buttons whose identity
        // is Stencil also start drags through HandleDown.
        var clickables = GetComponentsInChildren<ClickListener>();
        foreach(var c in clickables) {
            c.OnElementClicked += HandleClicks;
            if(c.identity == "Stencil")
                c.OnElementDown += HandleDown;
        }

        var indices = new List<int>();
        for(var i = 0; i < stencilButtons.Length; i++)
            indices.Add(i);

        // Orders the indices by random comparison results, so the first two entries name two
        // different stencil buttons that vary per session. At least two buttons are needed.
        indices.Sort((el1, el2) => { return UnityEngine.Random.Range(-1, 2); });
        
        // Index 0 is the back target and 1 the front; the hint sprite with the same index becomes
        // each outline.
        targetShapes[0] = stencilButtons[indices[0]].sprite.texture;
        targetShapes[1] = stencilButtons[indices[1]].sprite.texture;

        stencilOutlineBack.sprite = stencilHints[indices[0]];
        stencilOutlineFront.sprite = stencilHints[indices[1]];

        // Takes the seven color indices and removes the car's own color, so neither target matches
        // the car, and the two picks always differ from each other.
        var colorIndices = new List<int>(new int[] { 0, 1, 2, 3, 4, 5, 6 });
        colorIndices.Remove(TrainingGarageRegistry.activeCarPrefab.symerexColor);
        colorIndices.Sort((a, b) => UnityEngine.Random.Range(-1, 2));
        // Stores each chosen index in targetColors while reading its color to tint the outlines.
        var colorb = TrainingGarageRegistry.repaintColors[targetColors[0] = colorIndices[0]];
        var colorf = TrainingGarageRegistry.repaintColors[targetColors[1] = colorIndices[1]];
        
        stencilOutlineBack.color = colorb;
        stencilOutlineFront.color = colorf;
    }

    /// <summary>
    /// Builds the two show-case preview textures, prepaints the back stencil on easier levels, then
    /// starts the entrance.
    /// </summary>
    void Start() {
        var b = new Texture2D(targetShapes[0].width, targetShapes[0].height, TextureFormat.ARGB32, false);
        var f = new Texture2D(targetShapes[1].width, targetShapes[1].height, TextureFormat.ARGB32, false);
        var colorb = TrainingGarageRegistry.repaintColors[targetColors[0]];

        // When rFixes is below MINI_GAMES_DIFFICULTY_C, the back stencil is done for the player:
        // it gets its target shape, is hidden, and is moved to the Default layer.
        if(TrainingGarageRegistry.rFixes < TrainingGarageRegistry.MINI_GAMES_DIFFICULTY_C) {
            lastStencil[0] = Sprite.Create(targetShapes[0], new Rect(0, 0, b.width, b.height), Vector2.one * 0.5f, TrainingGarageStencil.PIXELS_TO_UNITS);
            stencils[0].SetStencil(lastStencil[0]);
            stencils[0].Hide();
            stencils[0].gameObject.layer = LayerMask.NameToLayer("Default");
        }
        
        //targets
        for(var x = 0; x < b.width; x++) {
            for(var y = 0; y < b.height; y++) {
                const float fulfillOpacity = 1f;
                var alpha = targetShapes[0].GetPixel(x, y).a;
                // Paint goes where the shape is transparent. Alpha 1 gives (1 - 1) * 0.8 = 0, and
                // alpha 0 gives (1 - 0) * 0.8 = 0.8, so the preview shows the cut-out in the
                // target color at 80 percent opacity.
                colorb.a = (fulfillOpacity - alpha) * 0.8f;
                b.SetPixel(x, y, colorb);

                // On easier levels the same pixels are written into the back stencil's paint
                // texture, and its child renderers are switched off and moved to the Default
                // layer.
                if(TrainingGarageRegistry.rFixes < TrainingGarageRegistry.MINI_GAMES_DIFFICULTY_C) {
                    stencils[0].paintTexture.SetPixel(x, y, colorb);
                    foreach(var r in  stencils[0].GetComponentsInChildren<Renderer>()) {
                        r.enabled = false;
                        r.gameObject.layer = LayerMask.NameToLayer("Default");
                    }
                }
            }
        }

        if(TrainingGarageRegistry.rFixes < TrainingGarageRegistry.MINI_GAMES_DIFFICULTY_C) {
            percent.text = "0 %";
            stencils[0].paintTexture.Apply();
            // Parks the prefilled stencil far from view and moves the cursor to the front stencil;
            // Entrance then places it on the car's back stencil renderer.
            stencils[0].transform.position = Vector2.one * 128f;
            currentStencil = 1;
        }

        var colorf = TrainingGarageRegistry.repaintColors[targetColors[1]];
        
        for(var x = 0; x < f.width; x++) {
            for(var y = 0; y < f.height; y++) {
                const float fulfillOpacity = 1f;
                var alpha = targetShapes[1].GetPixel(x, y).a;
                colorf.a = (fulfillOpacity - alpha) * 0.8f;
                f.SetPixel(x, y, colorf);
            }
        }

        // Apply uploads the SetPixel changes. The sprites are built afterwards but stay disabled
        // until Entrance scales them in.
        b.Apply();
        f.Apply();

        showCaseBack.sprite = Sprite.Create(b, new Rect(0, 0, b.width, b.height), new Vector2(0.5f, 0.5f), TrainingGarageStencil.PIXELS_TO_UNITS);
        showCaseFront.sprite = Sprite.Create(f, new Rect(0, 0, f.width, f.height), new Vector2(0.5f, 0.5f), TrainingGarageStencil.PIXELS_TO_UNITS);
        
        showCaseBack.enabled = showCaseFront.enabled = false;

        StartCoroutine(Entrance(true));
    }

    /// <summary>
    /// Runs only during a stencil drag started by HandleDown. It follows the first touch and
    /// resolves the drop when the touch ends, is cancelled or disappears.
    /// </summary>
    void Update() {
        if(!movingStencil)
            return;
        
        if(Input.touches.Length > 0)
            tap = Camera.main.ScreenToWorldPoint(Input.touches[0].position);
        
        if(Input.touches.Length == 0 || Input.touches[0].phase == TouchPhase.Ended || Input.touches[0].phase == TouchPhase.Canceled) {
            movingStencil = false;

            // A release below y -1.52 hides the stencil unless the point is still inside the
            // button the drag came from.
            if(tap.y < -1.52f)  {
                if(!movedRenderer.bounds.Contains(tap)) {
                    stencils[currentStencil].Hide();
                }
            } else {
                // Any higher release turns off the tool outlines, shows the color picker, sets the
                // state to None and resets all borders.
                eraserToolOutline.enabled = stencilToolOutline.enabled = false;
                stencilPicker.SetActive(false);
                colorPicker.SetActive(true);

                uiState = UIState.None;

                for (int i = 0; i < stencilBorders.Length; i++) {
                    stencilBorders[i].color = STENCIL_BORDER_OFF;
                }

                // A zero-length linecast tests the single point against the InputControlsChild
                // layer. On a hit, the stencil is sent to that collider's position for the shape
                // check, and its remembered color is restored as the brush. Otherwise it stays
                // where it was dropped, on the InputControls layer.
                var hit = Physics2D.Linecast(tap, tap, 1 << LayerMask.NameToLayer("InputControlsChild"));
                if(hit) {
                    HandleStencilPositioned(stencils[currentStencil], hit.transform.position);
                    stencils[currentStencil].brush = (TrainingGarage.StencilBrush)lastColor[currentStencil];
                } else {
                    stencils[currentStencil].gameObject.layer = LayerMask.NameToLayer("InputControls");
                }
            }
        } else {
            // While the touch is held, the stencil follows the finger.
            stencils[currentStencil].transform.position = tap;
        }
    }

    /// <summary>
    /// Starts Entrance from a plain method call.
    /// </summary>
    private void EntranceSync(bool inside) {
        StartCoroutine(Entrance(inside));
    }
    
    /// <summary>
    /// With inside true: drive in, lift the platform, show the targets, wait for the palette tap,
    /// then open the first picker. With false: lower the platform, drive out and slide the tray
    /// off. moving stays true throughout, except while waiting for the tap.
    /// </summary>
    private IEnumerator Entrance(bool inside) {
        moving = true;

        if(inside) {
            // car is inherited. Parenting it to carAnchor lets the anchor tween carry it to local
            // x 0 over one second.
            car = Instantiate(TrainingGarageRegistry.activeCarPrefab, carAnchor.transform.position, Quaternion.identity) as TrainingGarageCar;

            car.TurnEngine(true);
            
            car.transform.parent = carAnchor.transform;

            shadow = car.GetComponentInChildren<CarShadow>();

            // The outline markers follow the car's locator so they line up with its body.
            if(car.stencilsLocator != null) {
                stencilsOutlinesLocator.parent = car.stencilsLocator;
                stencilsOutlinesLocator.localPosition = Vector3.zero;
            }

            // The prefilled back stencil is attached to the car's back stencil renderer.
            if(TrainingGarageRegistry.rFixes < TrainingGarageRegistry.MINI_GAMES_DIFFICULTY_C) {
                stencils[0].transform.position = car.backStencilRenderer.transform.position;
                stencils[0].transform.parent = car.backStencilRenderer.transform;
            }
            
            iTween.MoveTo(carAnchor,
                          iTween.Hash("time", 1.0f,
                                      "x", 0f,
                                      "easetype", iTween.EaseType.easeOutSine,
                                      "islocal", true
                          )
            );

            yield return new WaitForSeconds(1.0f);

            if(shadow != null)
                shadow.enabled = false;
            
            car.TurnEngine(false);

            car.lockWheels = true;

            if(footboardMove != null)
                AudioSource.PlayClipAtPoint(footboardMove, Vector3.zero);
            
            iTween.MoveTo(platform,
                          iTween.Hash("time", 1.0f,
                                      "y", -1.15f,
                                      "easetype", iTween.EaseType.easeInOutSine,
                                      "islocal", true
                          )
            );

            yield return new WaitForSeconds(1.0f);
            
            // The back preview is shown only at MINI_GAMES_DIFFICULTY_C and above, where the
            // player paints both stencils. Both previews start at 1.5 scale and shrink to 1, the
            // second starting 0.05 s after the first.
            showCaseBack.enabled = TrainingGarageRegistry.rFixes >= TrainingGarageRegistry.MINI_GAMES_DIFFICULTY_C;
            showCaseBack.transform.localScale = showCaseFront.transform.localScale = Vector3.one * 1.5f;
            iTween.ScaleTo(showCaseBack.gameObject,
                           iTween.Hash("time", 0.15f,
                                       "scale", Vector3.one,
                                       "easetype", iTween.EaseType.easeInSine
                           )
            );

            yield return new WaitForSeconds(0.05f);
            
            showCaseFront.enabled = true;
            iTween.ScaleTo(showCaseFront.gameObject,
                           iTween.Hash("time", 0.15f,
                                       "scale", Vector3.one,
                                       "easetype", iTween.EaseType.easeInSine
                           )
            );
            
            yield return new WaitForSeconds(0.15f);
            
            // moving is cleared here so HandleClicks accepts the UserInteraction tap.
            waitForUserInteraction = true;

            if(toDo != null)
                AudioSource.PlayClipAtPoint(toDo, Vector3.zero);
            
            moving = false;
            
            // Pulses the palette every 2 s (0.8 + 1.2) and leaves early if the flag is cleared
            // during the first 0.8 s wait.
            do {
                iTween.PunchPosition(palette.gameObject, Vector3.up * 0.25f, 1.0f);
                iTween.PunchScale(palette.gameObject, Vector3.one * 0.1f, 1.0f);
                
                yield return new WaitForSeconds(0.8f);

                if(!waitForUserInteraction)
                    break;
                
                yield return new WaitForSeconds(1.2f);
            } while(palette != null && waitForUserInteraction);

            moving = true;
            
            // Removing the palette's collider and changing its layer stops further taps on it.
            if(palette != null) {
                Destroy(palette.collider2D);
                palette.gameObject.layer = LayerMask.NameToLayer("Default");
            }

            // Easier levels mark the back as finished and correctly colored, so CheckOK and the
            // percent label depend only on the front. Below MINI_GAMES_DIFFICULTY_B, the front
            // stencil is also placed in advance with the right shape and the game goes straight to
            // color picking. Otherwise the player starts by picking a stencil.
            if(TrainingGarageRegistry.rFixes < TrainingGarageRegistry.MINI_GAMES_DIFFICULTY_C) {
                stencilCompletion[0] = 1.0f;
                stencilColors[0] = targetColors[0];

                stencilOutlineFront.collider2D.enabled = stencilOutlineFront.enabled = true;

                if(TrainingGarageRegistry.rFixes < TrainingGarageRegistry.MINI_GAMES_DIFFICULTY_B) {
                    stencils[1].transform.position = stencilOutlineFront.transform.position;
                    stencils[1].SetStencil(lastStencil[1] = Sprite.Create(targetShapes[1], new Rect(0, 0, targetShapes[1].width, targetShapes[1].height), Vector2.one * 0.5f, TrainingGarageStencil.PIXELS_TO_UNITS));
                    stencils[1].Show();
                    stencils[1].gameObject.layer = LayerMask.NameToLayer("Paintable");
                    stencils[1].collider.enabled = true;
                    stencilPicker.SetActive(false);
                    colorPicker.SetActive(true);
                    uiState = UIState.PickColor;
                } else {
                    stencilPicker.SetActive(true);
                    colorPicker.SetActive(false);
                    uiState = UIState.PickStencil;
                }
            } else {
                stencilOutlineBack.collider2D.enabled = stencilOutlineBack.enabled = true;
                stencilPicker.SetActive(true);
                colorPicker.SetActive(false);
                uiState = UIState.PickStencil;
            }

            // Tap tutorial on the first fix, swipe tutorial on the second.
            if(TrainingGarageRegistry.rFixes == 0)
                tutorialTap.SetActive(true);
            else if(TrainingGarageRegistry.rFixes == 1)
                tutorialSwipe.SetActive(true);
        } else {
            // Exit path, run from EndingSequence; it fades out the win effect created there.
            if(winFXAni != null)
                winFXAni.Play("win_vfx_fadeout");

            if(footboardMove != null)
                AudioSource.PlayClipAtPoint(footboardMove, Vector3.zero);
            
            iTween.MoveTo(platform,
                          iTween.Hash("time", 1.0f,
                                      "y", -1.925f,
                                      "easetype", iTween.EaseType.easeInOutSine,
                                      "islocal", true
                          )
            );

            yield return new WaitForSeconds(1.0f);

            if(shadow != null)
                shadow.enabled = true;
            
            car.lockWheels = false;

            car.TurnEngine(true);
            
            iTween.MoveTo(carAnchor,
                          iTween.Hash("time", 1.0f,
                                      "x", 8.0f,
                                      "easetype", iTween.EaseType.easeOutSine,
                                      "islocal", true
                          )
            );
                        
            yield return new WaitForSeconds(1.0f);
            
            // The tray slides to OUT_Y last.
            iTween.MoveTo(g,
                          iTween.Hash("time", 0.5f,
                                      "y", OUT_Y,
                                      "easetype", iTween.EaseType.easeInSine
                          )
            );
            
            yield return new WaitForSeconds(0.5f);
        }

        moving = false;
    }

    /// <summary>
    /// Begins a drag from a Stencil button when none is in progress. The other stencil loses its
    /// sprite and brush, so only one stencil is live.
    /// </summary>
    private void HandleDown(ClickListener obj) {
        if(!movingStencil) {
            movingStencil = true;

            if(stencilSelected != null)
                AudioSource.PlayClipAtPoint(stencilSelected, Vector3.zero);

            stencils[currentStencil].Clear();
            stencils[currentStencil].transform.position = obj.transform.position;
            movedRenderer = obj.GetComponentInChildren<Renderer>();

            var other = currentStencil == 0 ? 1 : 0;
            
            stencils[currentStencil].SetStencil(lastStencil[currentStencil] = ((SpriteRenderer) obj.renderer).sprite);
            stencils[other].SetStencil(null);
            // Restores the remembered color for this stencil through the selectedColor setter,
            // then casts that index to a brush.
            stencils[currentStencil].brush = (TrainingGarage.StencilBrush) (selectedColor = lastColor[currentStencil]);
            stencils[other].brush = TrainingGarage.StencilBrush.None;
            stencils[currentStencil].Show();
        }
    }

    /// <summary>
    /// Sends each tap down a branch chosen by the ClickListener's identity; all taps are ignored
    /// while moving is true.
    /// </summary>
    private void HandleClicks(ClickListener obj) {
        if(moving) return;
        switch(obj.identity) {
            case "UserInteraction":
            // Both spellings end the palette wait loop in Entrance.
            case "User Interaction": {
                waitForUserInteraction = false;
            } break;
            
            case "Color": {
                try {
                    // When the stencil sits within 0.1 units of its outline, the scratch tutorial
                    // is shown. Any exception here is swallowed, so the color change below still
                    // happens.
                    if(Vector3.Distance(stencils[currentStencil].transform.position, (currentStencil == 0 ? stencilOutlineBack : stencilOutlineFront).transform.position) < 0.1f) {
                        stencils[currentStencil].SetTutorialActive(true);
                        tutorialScratch.SetActive(true);
                    }
                } catch {}
                
                stencils[currentStencil].Clear();
                stencils[currentStencil].SetStencil(lastStencil[currentStencil]);
                // obj.argument is the color index. It is stored as this stencil's last color, set
                // on the color tool and used as the brush.
                stencils[currentStencil].brush = (TrainingGarage.StencilBrush) (selectedColor = (lastColor[currentStencil] = obj.argument));
                stencils[currentStencil].Show();

                eraserToolOutline.enabled = stencilToolOutline.enabled = false;

                uiState = UIState.None;

                break;
            }
            
            case "Tool": {
                switch(obj.argument) {
                    case 0: {
                        stencils[currentStencil].SetTutorialActive(false);

                        // Tool 0 toggles the stencil picker: only the stencil tool is outlined,
                        // and the state flips between PickStencil and None.
                        eraserToolOutline.enabled = !(stencilToolOutline.enabled = true);

                        stencilPicker.SetActive(true);
                        colorPicker.SetActive(false);

                        uiState = uiState == UIState.PickStencil ? UIState.None : UIState.PickStencil;
                    } break;
                    
                    case 1: {
                        // Tool 1 opens the color picker. The tap is refused while the stencil is
                        // hidden, unless the last picker shown was PickColor.
                        if(stencils[currentStencil].isHidden && currentStep != UIState.PickColor)
                            return;
                        
                        stencils[currentStencil].Show();
                        OutlineLastSelectedStencil();

                        eraserToolOutline.enabled = stencilToolOutline.enabled = false;

                        stencilPicker.SetActive(false);
                        colorPicker.SetActive(true);

                        // Toggles between PickColor and None.
                        uiState = uiState == UIState.PickColor ? UIState.None : UIState.PickColor;
                    } break;
                }
            }
                break;
            
            // Tapping a stencil button tweens the stencil to a random point, with x between -1.5
            // and 1.5 and y between -0.46 and 1, over 0.5 s. For example, random values 0.5 and
            // 0.5 give (0, 0.27).
            case "Stencil": {
                if(stencilSelected != null)
                    AudioSource.PlayClipAtPoint(stencilSelected, Vector3.zero);
                
                stencils[currentStencil].Clear();
                stencils[currentStencil].transform.position = obj.transform.position;
                stencils[currentStencil].gameObject.layer = LayerMask.NameToLayer("InputControls");

                iTween.MoveTo(stencils[currentStencil].gameObject,
                              new Vector3(Mathf.Lerp(-1.5f, 1.5f, UnityEngine.Random.Range(0.0f, 1.0f)),
                                          Mathf.Lerp(-0.46f, 1f, UnityEngine.Random.Range(0.0f, 1.0f)), 
                                          0),
                              0.5f
                );

                var other = currentStencil == 0 ? 1 : 0;
                
                stencils[currentStencil].SetStencil(lastStencil[currentStencil] = ((SpriteRenderer) obj.renderer).sprite);
                stencils[other].SetStencil(null);
                stencils[currentStencil].brush = (TrainingGarage.StencilBrush) (selectedColor = lastColor[currentStencil]);
                stencils[other].brush = TrainingGarage.StencilBrush.None;
                stencils[currentStencil].Show();

                eraserToolOutline.enabled = stencilToolOutline.enabled = false;

                stencilPicker.SetActive(false);
                colorPicker.SetActive(true);

                uiState = UIState.None;

                // Highlights the border whose index matches the button's argument.
                for (int i = 0; i < stencilBorders.Length; i++) {
                    stencilBorders[i].color = i == obj.argument ? STENCIL_BORDER_ON : STENCIL_BORDER_OFF;
                }

                break;
            }
        }
    }

    /// <summary>
    /// Accepts a placement only if the stencil's mask texture is similar to the current target
    /// shape; the stencil then tweens to the point and the game asks for a color. A wrong shape
    /// falls to y -3.5 and the stencil picker reopens.
    /// </summary>
    private void HandleStencilPositioned(TrainingGarageStencil stencil, Vector3 position) {
        if(Utils.SimiliarTo(stencil.mask.sprite.texture, targetShapes[currentStencil])) {
            if(intermediateVFX != null)
                Instantiate(intermediateVFX, position, Quaternion.identity);

            objectToPosition = stencil.transform;
            targetPosition = position;
            
            // iTween calls SetPosition, or ShowStencils below, by name on g when the tween ends,
            // so those method names must not change.
            iTween.MoveTo(stencil.gameObject,
                          iTween.Hash("position", position,
                                      "time", 0.5f,
                                      "oncompletetarget", g,
                                      "oncomplete", "SetPosition"
                          )
            );

            stencil.gameObject.layer = LayerMask.NameToLayer("Paintable");

            uiState = UIState.PickColor;
        } else {
            iTween.MoveTo(stencil.gameObject,
                          iTween.Hash("time", 0.5f,
                                      "y", -3.5f,
                                      "easetype", iTween.EaseType.easeInSine,
                                      "oncompletetarget", g,
                                      "oncomplete", "ShowStencils"
                          )
            );
        }
    }

    /// <summary>
    /// Snaps the placed stencil exactly onto the saved point once the tween is done.
    /// </summary>
    private void SetPosition() {
        objectToPosition.position = targetPosition;
    }

    private void ShowStencils() {
        uiState = UIState.PickStencil;
    }
    
    /// <summary>
    /// Called when the brush is released, with the stencil's completeness. It records progress,
    /// moves from back to front once the back reaches tolerance in its target color, finishes when
    /// CheckOK passes on the front, and updates the percent label.
    /// </summary>
    private void HandleStencils(TrainingGarageStencil stencil, float completeness) {
        // Erasing below half coverage wipes the stencil and returns to color picking.
        if(stencils[currentStencil].brush == TrainingGarage.StencilBrush.Eraser && stencils[currentStencil].UpdatedCompletion() < 0.5f) {
            stencils[currentStencil].Clear();

            uiState = UIState.PickColor;
        }

        stencilCompletion[currentStencil] = completeness;
        // The brush value is stored as a color index, so brush values and color indices must line
        // up.
        stencilColors[currentStencil] = (int)stencil.brush;

        if(completeness >= SPRAY_COMPLETION_TOLERANCE) {
            stencils[currentStencil].SetTutorialActive(false);

            if(currentStencil == 0) {
                // A back stencil in the wrong color does not advance, even when fully covered.
                if(targetColors[0] == stencilColors[0]) {
                    // Bakes the exact target paint, disables the back stencil's parts, reopens the
                    // stencil picker and moves the active outline collider to the front.
                    AutoCompleteStencilPaint(0);
                    
                    stencils[0].mask.enabled = stencils[0].outline.enabled = stencils[0].collider.enabled = stencils[0].drop.enabled = false;

                    for (int i = 0; i < stencilBorders.Length; i++) {
                        stencilBorders[i].color = STENCIL_BORDER_OFF;
                    }

                    eraserToolOutline.enabled = !(stencilToolOutline.enabled = true);

                    stencilPicker.SetActive(true);
                    colorPicker.SetActive(false);
                    
                    uiState = UIState.PickStencil;
                    
                    stencilOutlineBack.collider2D.enabled = !( stencilOutlineFront.collider2D.enabled = stencilOutlineFront.enabled = true);

                    currentStencil++;

                    if(intermediateVFX != null)
                        Instantiate(intermediateVFX, stencilOutlineBack.transform.position, Quaternion.identity);
                }
            } else {
                // Front done: CheckOK verifies both colors and the pixel coverage before the
                // stencils are locked onto the car.
                if(CheckOK()) { 
                    stencils[currentStencil].brush = TrainingGarage.StencilBrush.None;
                    stencils[currentStencil].mask.sprite = stencils[currentStencil].drop.sprite = null;
                    
                    stencils[0].Hide();
                    stencils[1].Hide();
                    
                    stencils[0].collider.enabled = false;
                    stencils[1].collider.enabled = false;
                    
                    // Destroy removes only the TrainingGarageStencil components, and Unity defers
                    // destruction to the end of the frame. The transforms can therefore still be
                    // used here, and the GameObjects stay on the car.
                    Destroy(stencils[0]);
                    Destroy(stencils[1]);
                    
                    stencils[0].transform.parent = stencils[1].transform.parent = car.transform;
                    
                    // Bakes both targets afresh and stores them as sprites in TrainingGarageCar's
                    // static fields backStencil and frontStencil.
                    TrainingGarageCar.backStencil = Sprite.Create(AutoCompleteStencilPaint(0), new Rect(0, 0, stencils[0].paintTexture.width, stencils[0].paintTexture.height), new Vector2(0.5f, 0.5f), TrainingGarageStencil.PIXELS_TO_UNITS);
                    TrainingGarageCar.frontStencil = Sprite.Create(AutoCompleteStencilPaint(1), new Rect(0, 0, stencils[1].paintTexture.width, stencils[1].paintTexture.height), new Vector2(0.5f, 0.5f), TrainingGarageStencil.PIXELS_TO_UNITS);
                    
                    if(intermediateVFX != null)
                        Instantiate(intermediateVFX, stencilOutlineFront.transform.position, Quaternion.identity);
                    
                    StartCoroutine(EndingSequence());
                }
            }
        }

        // At the hardest level the label splits 50/50: while on the back, its completion times 50,
        // and afterwards a flat 50. With the back done and the front at 0.4, that is 50 + 20 = 70
        // %. Easier levels count only the front times 100, rounded up, so 0.423 shows 43 %. A
        // stencil in the wrong color counts as 0.
        if(percent != null) {
            var comp = 0;
            if(TrainingGarageRegistry.rFixes < TrainingGarageRegistry.MINI_GAMES_DIFFICULTY_C) {
                comp = Mathf.CeilToInt(((targetColors[1] == stencilColors[1]) ? stencils[1].UpdatedCompletion() : 0) * 100f);
            } else {
                var compb = (currentStencil == 0 ? ((targetColors[0] == stencilColors[0]) ? stencils[0].UpdatedCompletion() : 0) * 50f : 50);
                var compf = (targetColors[1] == stencilColors[1]) ? stencils[1].UpdatedCompletion() : 0;
                comp = Mathf.CeilToInt(compb + (compf * 50f));
            }
            percent.text = comp + " %";
        }
    }

    /// <summary>
    /// Lights the border whose parent's sprite is the current stencil's last chosen sprite. If none
    /// matches, all borders are turned off.
    /// </summary>
    private void OutlineLastSelectedStencil() {
        var lst = new List<SpriteRenderer>(stencilBorders);
        var border = lst.Find(b => {
            return ((SpriteRenderer) b.transform.parent.renderer).sprite == lastStencil[currentStencil];
        });

        lst.ForEach(bN => {
            bN.color = bN == border ? STENCIL_BORDER_ON : STENCIL_BORDER_OFF;
        });
    }

    /// <summary>
    /// Reacts to each uiState assignment. Both picker states open their panel, set the tool
    /// outlines, record currentStep, slide the tray to SHOW_Y and move the pointer over the
    /// matching tool. Other states lower the tray to HIDE_Y and send the pointer to OUT_X.
    /// </summary>
    private void OnStateChanged() {
        switch(uiState) {
            case UIState.PickColor: {
                stencilPicker.SetActive(false);
                colorPicker.SetActive(true);

                eraserToolOutline.enabled = stencilToolOutline.enabled = false;

                currentStep = UIState.PickColor;

                iTween.MoveTo(g,
                              iTween.Hash("time", 0.5f,
                                          "y", SHOW_Y,
                                          "easetype", iTween.EaseType.easeInOutSine
                              )
                );
                iTween.MoveTo(pointer,
                              iTween.Hash("time", 0.5f,
                                          "islocal", true,
                                          "x", COLOR_X,
                                          "easetype", iTween.EaseType.easeInOutSine
                              )
                );
            }
                break;
            
            case UIState.PickStencil: {
                stencilPicker.SetActive(true);
                colorPicker.SetActive(false);

                eraserToolOutline.enabled = !(stencilToolOutline.enabled = true);

                currentStep = UIState.PickStencil;

                iTween.MoveTo(g,
                              iTween.Hash("time", 0.5f,
                                          "y", SHOW_Y,
                                          "easetype", iTween.EaseType.easeInOutSine
                              )
                );
                iTween.MoveTo(pointer,
                              iTween.Hash("time", 0.5f,
                                          "islocal", true,
                                          "x", STENCIL_X,
                                          "easetype", iTween.EaseType.easeInOutSine
                              )
                );
            }
                break;
            
            default: {
                // Erase lights only the eraser outline; None and Painting clear both.
                if(_uiState == UIState.Erase)
                    eraserToolOutline.enabled = !(stencilToolOutline.enabled = false);
                else
                    eraserToolOutline.enabled = stencilToolOutline.enabled = false;
                
                iTween.MoveTo(g,
                              iTween.Hash("time", 0.5f,
                                          "y", HIDE_Y,
                                          "easetype", iTween.EaseType.easeInOutSine
                              )
                );
                iTween.MoveTo(pointer,
                              iTween.Hash("time", 0.8f,
                                          "islocal", true,
                                          "x", OUT_X,
                                          "easetype", iTween.EaseType.easeInSine
                              )
                );
            }
                break;
        }
    }

    /// <summary>
    /// Checks both colors first. Then, for each stencil, it counts target pixels with alpha at most
    /// 0.5 (the cut-out) and how many of those are painted. For example, 1000 cut-out pixels with
    /// 980 painted gives 0.98, which passes 0.975; 970 painted gives 0.97 and fails.
    /// </summary>
    private bool CheckOK() {    
        if(stencilColors[0] != targetColors[0] || stencilColors[1] != targetColors[1])
            return false;
        
        var targetBack = targetShapes[0].GetPixels();
        var stencilBack = stencils[0].paintTexture.GetPixels();
        
        var bMin = 0;
        var bOk = 0;
        int i;
        for(i = 0; i < targetBack.Length; i++) {
            if(targetBack[i].a > 0.5f)
                continue;
            
            bMin++;

            if(stencilBack[i].a > 0.5f)
                bOk++;
        }

        if(((float)bOk / (float)bMin) < SPRAY_COMPLETION_TOLERANCE)
            return false;
            
        
        var targetFront = targetShapes[1].GetPixels();
        var stencilFront = stencils[1].paintTexture.GetPixels();

        var fMin = 0;
        var fOk = 0;
        for(i = 0; i < targetFront.Length; i++) {
            if(targetFront[i].a > 0.5f)
                continue;
            
            fMin++;

            // The front counts a painted alpha of exactly 0.5 as covered; the back loop requires
            // more than 0.5.
            if(stencilFront[i].a >= 0.5f)
                fOk++;
        }
        
        if(((float)fOk / (float)fMin) < SPRAY_COMPLETION_TOLERANCE)
            return false;

        return true;
    }

    /// <summary>
    /// Fills a new texture, sized like the stencil's material texture, with the target color using
    /// the same alpha rule as Start. It reads targetShapes[i] at the same coordinates, assigns the
    /// result as the material texture and returns it.
    /// </summary>
    private Texture2D AutoCompleteStencilPaint(int i) {
        var b = new Texture2D(stencils[i].renderer.material.mainTexture.width, stencils[i].renderer.material.mainTexture.height, TextureFormat.ARGB32, false);
        var colorb = TrainingGarageRegistry.repaintColors[targetColors[i]];

        for(var x = 0; x < b.width; x++) {
            for(var y = 0; y < b.height; y++) {
                const float fulfillOpacity = 1f;
                var alpha = targetShapes[i].GetPixel(x, y).a;
                colorb.a = ((fulfillOpacity - alpha) * 0.8f);
                b.SetPixel(x, y, colorb);
            }
        }

        b.Apply();
        stencils[i].renderer.material.mainTexture = b;

        return b;
    }

    /// <summary>
    /// Removes the outlines, slides the tray out, plays the win effect, marks Repaint as fixed,
    /// then leaves.
    /// </summary>
    private IEnumerator EndingSequence() {
        if(stencilOutlineBack != null)
            Destroy(stencilOutlineBack.gameObject);
        
        if(stencilOutlineFront != null)
            Destroy(stencilOutlineFront.gameObject);
        
        iTween.MoveTo(g,
                      iTween.Hash("time", 0.5f,
                                  "y", OUT_Y,
                                  "easetype", iTween.EaseType.easeInSine
                      )
        );
                    
        yield return new WaitForSeconds(0.5f);

        if(winFX != null) {
            winFXAni = (Instantiate(winFX) as Transform).GetComponentInChildren<Animator>();
        }

        percent.text = "100 %";
        
        yield return new WaitForSeconds(1.5f);

        TrainingGarageRegistry.troubles.Remove(TrainingGarage.Game.Repaint);
        TrainingGarageRegistry.fixedTroubles.Add(TrainingGarage.Game.Repaint);

        // With no troubles left, the exit scene loads in the background with activation held back.
        // After the drive-out, the code waits until progress reaches 0.9, where Unity stops while
        // activation is held, then activates the scene. Otherwise the inherited ShowTroubles takes
        // over.
        if(TrainingGarageRegistry.troubles.Count == 0) {
            var load = Application.LoadLevelAsync("TrainingGarageExit");
            load.priority = 1;
            load.allowSceneActivation = false;
            yield return new WaitForSeconds(2.0f);
            yield return StartCoroutine(Entrance(false));
            while(load.progress < 0.9f) {
                yield return new WaitForEndOfFrame();
            }
            load.allowSceneActivation = true;     
        } else {
            ShowTroubles();
        }
    }
}
