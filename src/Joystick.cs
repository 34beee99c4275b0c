/*
 * Turns pointer presses and drags on a UI image into a two-axis input vector inside the unit
 * circle, moves a knob child to match, and spins a circle inside the knob while input is nonzero.
 * Every change goes through the InputVector setter, which clamps the length to 1 and repositions
 * the knob; Horizontal and Vertical read the stored axes. Axes can be disabled, given dead zones,
 * or set to spring back to zero on release.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Joystick : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{

    /// <summary>
    /// Found by name in Awake: the joystick needs a child "JoystickKnob" that has its own child
    /// "Circle".
    /// </summary>
    Image knob, circle;
    Image bg;

    public RectTransform rect;

    // Input
    public float rotaionSpeed = 10;

    public bool horizontal = true;

    public bool vertical = true;

    public bool bounceHorizontal = true;

    public bool bounceVertical = true;

    /// <summary>
    /// Serialized, so an inspector value becomes the starting knob position when Start applies it
    /// through the setter.
    /// </summary>
    public Vector2 inputVector;

    public bool touchable = true;

    bool touchDown;

    /// <summary>
    /// Dead zones in normalized units: an axis whose absolute value is below its threshold reads 0.
    /// </summary>
    public float horizontalStartMove, verticalStartMove;

    public Vector2 InputVector
    {
        get { return inputVector; }
        set
        {
            inputVector = value;

            // Clamps the length to 1; e.g. (0.8, 0.6) is kept, while (3, 4) becomes (0.6, 0.8).
            if (inputVector.magnitude > 1.0f)
            {
                inputVector = inputVector.normalized;
            }

            UpdatePosition(inputVector);
        }
    }

    void Awake()
    {
        bg = GetComponent<Image>();
        knob = transform.Find("JoystickKnob").GetComponent<Image>();
        circle = knob.transform.Find("Circle").GetComponent<Image>();
    }

    void OnEnable()
    {
        // rect defaults to the joystick's own RectTransform; Awake has already filled bg when
        // OnEnable runs.
        if (rect == null)
        {
            rect = bg.GetComponent<RectTransform>();
        }
    }

    void Start()
    {
        InputVector = inputVector;
    }

    void Update()
    {
        // rotaionSpeed is in degrees per second because it is scaled by Time.deltaTime; zero input
        // snaps the circle back to no rotation.
        if (inputVector.x != 0 || inputVector.y != 0)
        {
            circle.rectTransform.Rotate(Vector3.forward * rotaionSpeed * Time.deltaTime);
        }
        else
        {
            circle.rectTransform.rotation = Quaternion.identity;
        }
    }

    #region IPointerDownHandler Members

    /// <summary>
    /// A press is treated as the first drag, so the knob jumps to the touch point at once.
    /// </summary>
    public virtual void OnPointerDown(PointerEventData eventData)
    {
        Debug.Log("OnPointerDownsssssss");
        if (touchable)
        {
            touchDown = true;
            OnDrag(eventData);
        }
    }

    #endregion

    #region IPointerUpHandler Members


    /// <summary>
    /// Only the axes marked to bounce are zeroed; a non-bouncing axis keeps its last value after
    /// release.
    /// </summary>
    public virtual void OnPointerUp(PointerEventData eventData)
    {
        if (touchable)
        {
            var pos_v3 = new Vector3(inputVector.x, inputVector.y, 0);
            if (bounceHorizontal)
            {
                pos_v3.x = 0;
            }

            if (bounceVertical)
            {
                pos_v3.y = 0;
            }

            InputVector = new Vector2(pos_v3.x, pos_v3.y);

            touchDown = false;
        }
    }

    #endregion

    #region IDragHandler Members

    public virtual void OnDrag(PointerEventData eventData)
    {
        Debug.Log("OnDrag1");
        if (touchable)
        {
            Debug.Log("OnDrag2");
            Vector2 pos;
            // The local point is divided by half the rect size, so the edges map to ±1; with a
            // 200-wide rect, local x = 50 gives 0.5. A point that misses the rect's plane is
            // ignored.
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, eventData.position, eventData.pressEventCamera, out pos))
            {
                pos.x = (pos.x / (rect.sizeDelta.x / 2f));
                pos.y = (pos.y / (rect.sizeDelta.y / 2f));

                // Disabled axes and values inside the dead zone become 0 before clamping; e.g.
                // with verticalStartMove 0.2, y = 0.15 becomes 0.
                if (!vertical || verticalStartMove > Mathf.Abs(pos.y))
                {
                    pos.y = 0;
                }

                if (!horizontal || horizontalStartMove > Mathf.Abs(pos.x))
                {
                    pos.x = 0;
                }

                if (pos.magnitude > 1.0f)
                {
                    pos = pos.normalized;
                }

                InputVector = pos;
            }
        }
    }

    #endregion

    /// <summary>
    /// Knob travel is half the rect size minus a quarter of the knob width; e.g. a 200-wide rect
    /// and an 80-wide knob give diff 20 and a maximum offset of 80. A disabled axis keeps the
    /// knob's current position, and with both axes disabled nothing moves.
    /// </summary>
    public void UpdatePosition(Vector2 pos)
    {
        float diff = knob.rectTransform.sizeDelta.x / 4;

        if (horizontal && vertical)
        {
            knob.rectTransform.anchoredPosition = new Vector2(pos.x * (rect.sizeDelta.x / 2f - diff), pos.y * (rect.sizeDelta.y / 2f - diff));
        }
        else if (horizontal && !vertical)
        {
            knob.rectTransform.anchoredPosition = new Vector2(pos.x * (rect.sizeDelta.x / 2f - diff), knob.rectTransform.anchoredPosition.y);
        }
        else if (!horizontal && vertical)
        {
            knob.rectTransform.anchoredPosition = new Vector2(knob.rectTransform.anchoredPosition.x, pos.y * (rect.sizeDelta.y / 2f - diff));
        }
    }

    public float Horizontal()
    {
        return inputVector.x;
    }

    public float Vertical()
    {
        return inputVector.y;
    }
}
