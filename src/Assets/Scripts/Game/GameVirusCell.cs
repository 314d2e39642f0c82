/*
 * Moves one sprite from a source cell toward a point near a target cell with a pulsing, steering
 * motion. Init places it near the source, gives it a random stretch, picks a random offset around
 * the target, aims its heading there, copies the source's camp and type, and sets its speed from
 * that type. updateMove advances the stretch cycle, derives the speed from it and sets a turn rate
 * toward the target. updatePos turns the heading by that rate and moves the sprite. veerFrom adds
 * a turn away from a given direction. Both update methods are called from outside, since Update
 * here is empty.
 */
using UnityEngine;

public class GameVirusCell : MonoBehaviour
{
    public bool canRemove;

    private GameObject TargetObj;

    private UISprite sp;

    public GameVirusItem _fromCell;

    public GameVirusItem _toCell;

    public VirusCamp _fromVirusCamp;

    public VirusType _fromVirusType;

    private float scaleXStep;

    private float scaleYStep;

    private bool _scalingOut;

    private float angVel;

    private float vel;

    private Vector2 heading;

    private float scaleTime = 0.3f;

    private float speed = 300f;

    private float safeDis = 200f;

    private float _maxAngVel = 1f;

    private Vector3 _offect = Vector3.zero;

    private void Start()
    {
    }

    private void Update()
    {
    }

    public void SetSpeed(bool fast)
    {
        // Cells from a Speed-type source move twice as fast, 600 instead of 300.
        speed = ((!fast) ? 300 : 600);
    }

    public void Init(GameVirusItem fromitem, GameVirusItem toitem)
    {
        _fromCell = fromitem;
        _toCell = toitem;
        sp = base.transform.GetComponent<UISprite>();
        sp.color = new Color(fromitem.VirusColor.r, fromitem.VirusColor.g, fromitem.VirusColor.b, 1f);
        // The sprite starts within a fifth of the source's SizeCircle from its centre.
        base.transform.localPosition = _fromCell.transform.localPosition + (Vector3)(Random.insideUnitCircle * (fromitem.SizeCircle / 5));
        // x stretch falls in [0.8, 2.3] and y in [0.4, 1.2], the same ranges the pulse in
        // updateMove cycles through.
        float x = 0.8f + 1.5f * Random.Range(0f, 1f);
        float y = 1.2f - 0.8f * Random.Range(0f, 1f);
        sp.transform.localScale = new Vector3(x, y, 0f);
        // The aim point lies within a third of the target's SizeCircle, so cells sent to one
        // target spread out.
        _offect = Random.insideUnitCircle * (toitem.SizeCircle / 3f);
        Vector2 vector = _toCell.transform.localPosition + _offect - base.transform.localPosition;
        heading = new Vector2(vector.x, vector.y).normalized;
        angVel = 0f;
        _fromVirusCamp = _fromCell.viruscamp;
        _fromVirusType = _fromCell.virustype;
        SetSpeed(_fromCell.virustype == VirusType.Speed);
        canRemove = false;
    }

    private Vector2 normalR(Vector2 d)
    {
        // Rotates d 90 degrees counter-clockwise and normalises it, so (1, 0) becomes (0, 1).
        return new Vector2(0f - d.y, d.x).normalized;
    }

    private float Crose(Vector2 one, Vector2 two)
    {
        // The 2D cross product is positive when two lies counter-clockwise of one.
        return one.x * two.y - one.y * two.x;
    }

    private bool isLeft(Vector2 one, Vector2 two)
    {
        return Crose(one, two) > 0f;
    }

    public float dirToAngle(Vector2 dir)
    {
        // Converts atan2 radians to degrees, so (0, 1) gives 90.
        return Mathf.Atan2(dir.y, dir.x) * 57.29578f;
    }

    public Vector2 AngleTodir(float angle, Vector2 dir)
    {
        // Keeps dir's length and replaces its direction with the given angle.
        float length = Mathf.Sqrt(dir.x * dir.x + dir.y * dir.y);
        float f = angle * (Mathf.PI / 180f);
        return new Vector2(Mathf.Cos(f) * length, Mathf.Sin(f) * length);
    }

    public void updateMove(float delatime)
    {
        if (!_toCell)
        {
            return;
        }
        // These steps make x cover its 1.5 swing and y its 0.8 swing in scaleTime, 0.3 seconds.
        scaleXStep = delatime / scaleTime * 1.5f;
        scaleYStep = delatime / scaleTime * 0.8f;
        float scaleX = sp.transform.localScale.x;
        float scaleY = sp.transform.localScale.y;
        if (_scalingOut)
        {
            scaleX += scaleXStep;
            scaleY -= scaleYStep;
            if (scaleX >= 2.3f)
            {
                _scalingOut = false;
                scaleX = 2.3f;
                scaleY = 0.4f;
            }
            // Speed follows the stretch: x at 0.8 gives 0 and x at 2.3 gives full speed. At x 1.55
            // with speed 300, the result is 150 while stretching and 75 while contracting.
            vel = (scaleX - 0.8f) / 1.5f * speed;
        }
        else
        {
            scaleX -= scaleXStep;
            scaleY += scaleYStep;
            if (scaleX <= 0.8f)
            {
                _scalingOut = true;
                scaleX = 0.8f;
                scaleY = 1.2f;
            }
            vel = (scaleX - 0.8f) / 1.5f * speed / 2f;
        }
        sp.transform.localScale = new Vector3(scaleX, scaleY, 0f);
        Vector2 vector = _toCell.transform.localPosition + _offect - base.transform.localPosition;
        // The dot product with the left normal is positive when the aim point is to the left,
        // giving a counter-clockwise turn toward it. Its size grows with the sideways distance.
        angVel = Vector2.Dot(normalR(heading), vector);
    }

    public void updatePos(float delatime)
    {
        // angVel is in degrees per second and is scaled by delatime before being added to the
        // heading angle.
        heading = AngleTodir(dirToAngle(heading) + angVel * delatime, heading);
        base.transform.localEulerAngles = new Vector3(0f, 0f, dirToAngle(heading));
        // Movement uses the vel and angVel last set by updateMove and veerFrom.
        Vector2 vector = heading * vel;
        Vector2 vector2 = _toCell.transform.localPosition + _offect - base.transform.localPosition;
        base.transform.localPosition += new Vector3(vector.x, vector.y, 0f) * delatime;
    }

    public void veerFrom(Vector2 dirToTarget, int radius)
    {
        float magnitude = dirToTarget.magnitude;
        // A direction to the left of the heading adds a clockwise turn, and otherwise a
        // counter-clockwise one, so the cell turns away. The strength is speed times (radius +
        // 200) over distance: speed 300, radius 100 and distance 300 give 300.
        angVel += ((!isLeft(heading, dirToTarget)) ? 1 : (-1)) * speed * (radius + 200f) / magnitude;
    }
}
