using UnityEngine;

namespace Fenrirex.Steredenn
{
    /// <summary>
    /// Rotate the object
    /// </summary>
    public class RotaterScript : MonoBehaviour
    {
        public float speed = 0.1f;
        public bool randomDirection = true;
        public Vector3 axis = new Vector3(0, 0, 1);

        // Use this for initialization
        void Start()
        {
            // With randomDirection, there is a 50% chance to spin the other way; Random.Range with
            // ints excludes the top value, so it returns 0 or 1.
            if (this.randomDirection && Random.Range(0, 2) == 0)
            {
                this.speed = -this.speed;
            }
        }

        // Update is called once per frame
        void Update()
        {
            // Degrees per frame, so the spin rate depends on the frame rate.
            transform.Rotate(axis, this.speed);
        }
    }
}
