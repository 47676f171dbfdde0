/*
 * Plays a tower's fire sound and animation, and draws its range as a filled disc. Fire finds an
 * Animator lazily, first on the object and then in its children. It speeds the clip up when the
 * clip is longer than the fire interval. SetDrawRange(true, r) rebuilds the disc through
 * MakeCircle, and LateUpdate draws it every frame at the visuals' position while the flag stays
 * set.
 */
using System.Collections.Generic;
using UnityEngine;

public class TowerController : MonoBehaviour
{
    public TowerId id;
    public GameObject towerVisuals;
    public TowerProperties properties;
    public ProjectileProperties projectile;
    public GameObject rotatingPart;
    private bool drawRange;
    private Mesh rangeMesh;
    public Material rangeMaterial;
    
    public AnimationClip fireAnimation;
    protected Animator animator;

    public virtual void Fire(float fireRate)
    {        
        if (animator == null)
        {
            animator = GetComponent<Animator>();
        }

        if (animator == null)
        {
            animator = GetComponentInChildren<Animator>();
        }

        SoundManager.Instance.PlayTowerSound(properties.fireSound);
        if (animator)
        {
            animator.Play("Fire", 0, 0.0f);
            
            if (fireAnimation.length > fireRate)
            {
                // Example: a 1 s clip with fireRate 0.5 and gameplay speed 1 gives speed 2, so the
                // clip fits the interval. A clip no longer than fireRate leaves the speed
                // untouched.
                animator.speed = fireAnimation.length / fireRate * GlobalManager.Instance.activeSimulator.GameplaySpeed;
            }   
        }
    }

    public void SetDrawRange(bool val, float range = 0)
    {
        drawRange = val;

        if (drawRange)
        {
            MakeCircle(50, range);
        }
    }

    private void LateUpdate()
    {
        if (drawRange)
        {
            Graphics.DrawMesh(rangeMesh, towerVisuals.transform.position, Quaternion.identity, rangeMaterial, 0);
        }
    }

    public void MakeCircle(int numOfPoints, float radius)
    {
        float angleStep = 360f / numOfPoints;
        List<Vector3> vertices = new List<Vector3> ();
        List<int> triangles = new List<int> ();
        Quaternion rot = Quaternion.Euler(0, 0, angleStep);

        vertices.Add (new Vector3(0,0,0.5f));

        vertices.Add (new Vector3(0,radius,0.5f));
        vertices.Add (rot * vertices[1]);

        triangles.Add(0);
        triangles.Add(1);
        triangles.Add(2);

        // Each step adds a fan triangle from the centre to the last vertex and to the vertex about
        // to be appended, then rotates the last vertex by angleStep. With 50 points this gives 50
        // triangles and 52 vertices, and the final vertex coincides with vertex 1.
        for (int i = 0; i < numOfPoints - 1; i++)
        {
            triangles.Add(0);
            triangles.Add(vertices.Count-1);
            triangles.Add(vertices.Count);
            
            vertices.Add(rot * vertices[vertices.Count - 1]);
        }

        // The mesh of the last enable is released before a new one is made.
        if (rangeMesh != null)
            Destroy (rangeMesh);
        rangeMesh = new Mesh ();
        rangeMesh.vertices = vertices.ToArray();
        rangeMesh.triangles = triangles.ToArray();
    }
}
