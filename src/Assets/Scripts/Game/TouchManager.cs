/*
 * Turns a mouse press, drag and release into a shot. The press sets an anchor on raycastable
 * surfaces, dragging aims away from the pointer with power taken from the drag length, and release
 * calls GameManager.Fire. Input counts only while gameState is inGame and canMakeNewThrow is set.
 * Firing clears the flag until GameManager.CheckForNewMove sets it again.
 */
using UnityEngine;

public class TouchManager : MonoBehaviour
{
    /// <summary>
    /// Static; UImanager writes it when menus open or close.
    /// </summary>
    public static GameState gameState;
    public InputState inputState;
    public LayerMask lm;
    public GameObject endBall;
    public Transform starterBall;
    public Transform fireTransform;
    private bool _canMakeNewThrow = false;
    /// <summary>
    /// Setting the flag also shows or hides the fire point.
    /// </summary>
    public bool canMakeNewThrow
    {
        get
        {
            return _canMakeNewThrow;
        }
        set
        {
            _canMakeNewThrow = value;
            fireTransform.gameObject.SetActive(_canMakeNewThrow);
        }
    }
    public Transform scaler;
    Vector2 startPosition;
    Vector2 endPosition;
    Vector3 shootAngle = Vector3.zero;
    float maxValue = 3f;
    public static TouchManager instance;
    private void Awake()
    {
        instance = this;
    }
    void Start()
    {
        gameState = GameState.mainMenu;
        canMakeNewThrow = false;
        scaler.localScale = Vector3.zero;
        inputState = InputState.up;
    }
    void Update()
    {
        if (gameState == GameState.inGame && canMakeNewThrow)
        { 
            if (Input.GetMouseButtonDown(0) && inputState == InputState.up)
            {
                inputState = InputState.down;
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;

                // Only hits on layers in lm within 100 units count.
                if (Physics.Raycast(ray, out hit, 100f, lm))
                {
                    starterBall.position = hit.point;

                }
            }
            // Also true on the press frame, so the down state moves to drag straight away.
            if (Input.GetMouseButton(0))
            {
                if (inputState == InputState.drag || inputState == InputState.down)
                {
                    inputState = InputState.drag;
                    Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                    RaycastHit hit;

                    if (Physics.Raycast(ray, out hit, 100f, lm))
                    {
                        endBall.transform.position = hit.point;
                        // Aims from the pointer back through the anchor, slingshot style.
                        starterBall.LookAt(starterBall.position + starterBall.position - hit.point);
                        shootAngle = starterBall.position - hit.point;
                        fireTransform.eulerAngles = new Vector3(0, starterBall.eulerAngles.y, starterBall.eulerAngles.z);
                        float distValue = Vector3.Distance(starterBall.position, hit.point);
                        // Power is drag length divided by 0.55 and clamped to 0..1, e.g. a drag of
                        // 0.275 gives 0.5.
                        scaler.localScale = new Vector3(1, 0.02f, Mathf.Clamp(distValue / 0.55f, 0, 1f));
                    }
                }
            }
            if (Input.GetMouseButtonUp(0) && inputState == InputState.drag)
            {
                inputState = InputState.up;
                // The force is that power × 500 along the aim, e.g. power 0.5 gives magnitude 250.
                GameManager.instance.Fire(shootAngle.normalized * (scaler.localScale.z) * 500f);
                canMakeNewThrow = false;
            }
        }
    }
}
