using UnityEngine;

/// <summary>
/// A runner fleeing ahead of the chaser, slower than it. Its end lowers the chaser's count of runners alive, once.
/// </summary>
public class Player : MonoBehaviour
{
    [SerializeField] private float Speed = 5f;
    private bool isRun = false, isDie = true;
    private Rigidbody M_Rigidbody;
    private Staff M_Staff;
    private void Awake()
    {
        M_Rigidbody = GetComponent<Rigidbody>();
        M_Staff = FindObjectOfType<Staff>();
    }
    private void Update()
    {
        if (isRun) transform.Translate(Vector3.forward * Speed * Time.deltaTime);
    }
    public void Init()
    {
        isRun = true;
        isDie = false;
        M_Rigidbody.constraints = RigidbodyConstraints.FreezeRotation;
    }
    /// <summary>
    /// Stops running and falling, so the jetpack can pull it in.
    /// </summary>
    public void Stop()
    {
        isRun = false;
        M_Rigidbody.constraints = RigidbodyConstraints.FreezeAll;
    }
    public void SetDie()
    {
        if (isDie) return;
        isDie = true;
        isRun = false;
        M_Staff.PlayerCount--;
    }
}
