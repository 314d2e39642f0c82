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

    private Vector2 ov;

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

    public void SetSpeed(bool iss)
    {
        speed = ((!iss) ? 300 : 600);
    }

    public void Init(GameVirusItem fromitem, GameVirusItem toitem)
    {
        _fromCell = fromitem;
        _toCell = toitem;
        sp = base.transform.GetComponent<UISprite>();
        sp.color = new Color(fromitem.VirusColor.r, fromitem.VirusColor.g, fromitem.VirusColor.b, 1f);
        base.transform.localPosition = _fromCell.transform.localPosition + (Vector3)(Random.insideUnitCircle * (fromitem.SizeCircle / 5));
        float x = 0.8f + 1.5f * Random.Range(0f, 1f);
        float y = 1.2f - 0.8f * Random.Range(0f, 1f);
        sp.transform.localScale = new Vector3(x, y, 0f);
        _offect = Random.insideUnitCircle * ((float)toitem.SizeCircle / 3f);
        Vector2 vector = _toCell.transform.localPosition + _offect - base.transform.localPosition;
        ov = new Vector2(vector.x, vector.y).normalized;
        angVel = 0f;
        _fromVirusCamp = _fromCell.viruscamp;
        _fromVirusType = _fromCell.virustype;
        SetSpeed(_fromCell.virustype == VirusType.Speed);
        canRemove = false;
    }

    private Vector2 normalR(Vector2 d)
    {
        return new Vector2(0f - d.y, d.x).normalized;
    }

    private float Crose(Vector2 one, Vector2 two)
    {
        return one.x * two.y - one.y * two.x;
    }

    private bool isLeft(Vector2 one, Vector2 two)
    {
        return Crose(one, two) > 0f;
    }

    public float dirToAngle(Vector2 dir)
    {
        return Mathf.Atan2(dir.y, dir.x) * 57.29578f;
    }

    public Vector2 AngleTodir(float angle, Vector2 dir)
    {
        float num = Mathf.Sqrt(dir.x * dir.x + dir.y * dir.y);
        float f = angle * ((float)Mathf.PI / 180f);
        return new Vector2(Mathf.Cos(f) * num, Mathf.Sin(f) * num);
    }

    public void updateMove(float delatime)
    {
        if (!_toCell)
        {
            return;
        }
        scaleXStep = delatime / scaleTime * 1.5f;
        scaleYStep = delatime / scaleTime * 0.8f;
        float num = sp.transform.localScale.x;
        float num2 = sp.transform.localScale.y;
        if (_scalingOut)
        {
            num += scaleXStep;
            num2 -= scaleYStep;
            if (num >= 2.3f)
            {
                _scalingOut = false;
                num = 2.3f;
                num2 = 0.4f;
            }
            vel = (num - 0.8f) / 1.5f * speed;
        }
        else
        {
            num -= scaleXStep;
            num2 += scaleYStep;
            if (num <= 0.8f)
            {
                _scalingOut = true;
                num = 0.8f;
                num2 = 1.2f;
            }
            vel = (num - 0.8f) / 1.5f * speed / 2f;
        }
        sp.transform.localScale = new Vector3(num, num2, 0f);
        Vector2 vector = _toCell.transform.localPosition + _offect - base.transform.localPosition;
        angVel = Vector2.Dot(normalR(ov), vector);
    }

    public void updatePos(float delatime)
    {
        ov = AngleTodir(dirToAngle(ov) + angVel * delatime, ov);
        base.transform.localEulerAngles = new Vector3(0f, 0f, dirToAngle(ov));
        Vector2 vector = ov * vel;
        Vector2 vector2 = _toCell.transform.localPosition + _offect - base.transform.localPosition;
        base.transform.localPosition += new Vector3(vector.x, vector.y, 0f) * delatime;
    }

    public void veerFrom(Vector2 dirToTarget, int RadiusSquare)
    {
        float magnitude = dirToTarget.magnitude;
        angVel += ((!isLeft(ov, dirToTarget)) ? 1 : (-1)) * speed * ((float)RadiusSquare + 200f) / magnitude;
    }
}
