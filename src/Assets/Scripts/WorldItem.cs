/*
 * A scoreable object in the level. At Start it finds the SystemController on the object named
 * "System" and hides itself when the crowd upgrade is below its own CrowdLevel. It also applies
 * chaos changes when the chaos level is above ChaosModLevel. It scores once, on contact with a
 * Character-tagged object or when PibbotPhysics calls ScoreItem during a dash.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class WorldItem : MonoBehaviour
{
    public SystemController controller;
    public Rigidbody rigidBody;

    public int scoreValue = 5;
    public Material inactiveMaterial;

    public bool scoreable = true;

    public MeshRenderer meshRenderer;
    [FormerlySerializedAs("skinnedMeshRednerer")] public SkinnedMeshRenderer skinnedMeshRenderer;

    public int CrowdLevel;

    public int ChaosModLevel = 4;
    public float chaosScale = 1.0f;
    public PhysicMaterial chaosMat;
    public Collider chaosCollider; // Collider to replace the old collider with.

    // Start is called before the first frame update
    void Start()
    {
        controller = GameObject.Find("System").GetComponent<SystemController>();
        rigidBody = gameObject.GetComponent<Rigidbody>();


        if(meshRenderer == null && skinnedMeshRenderer == null)
        {
            // The MeshRenderer is looked up only when neither renderer was assigned, so an
            // assigned SkinnedMeshRenderer leaves meshRenderer null.
            meshRenderer = gameObject.GetComponent<MeshRenderer>();
        }

        if(controller.CrowdLevel < CrowdLevel)
        {
            gameObject.SetActive(false);
        }

        //Chaos Mod
        if (controller.ChaosLevel > ChaosModLevel)
        {
            if(chaosScale != 1.0f)
            {
                gameObject.transform.localScale = new Vector3(chaosScale, chaosScale, chaosScale);
            }

            if(chaosCollider != null)
            {
                // Every enabled collider on this object is turned off first, and then
                // chaosCollider is enabled, so it is the one left active.
                Collider[] colliders = gameObject.GetComponents<Collider>();
                for(int i = 0; i < colliders.Length; i++)
                {
                    if(colliders[i].enabled)
                    {
                        colliders[i].enabled = false; //Disable all colliders
                    }
                }

                chaosCollider.enabled = true; //Re-enable only this one
            }

            // This runs after the collider swap, so chaosMat lands on the colliders still enabled,
            // including chaosCollider when it is on this object.
            if(chaosMat != null)
            {
                Collider[] colliders = gameObject.GetComponents<Collider>();
                for (int i = 0; i < colliders.Length; i++)
                {
                    if (colliders[i].enabled)
                    {
                        colliders[i].material = chaosMat;
                    }
                }
            }

        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (scoreable && collision.gameObject.tag == "Character")
        {
            ScoreItem();
        }
    }

    public void ScoreItem()
    {
        // scoreable makes scoring one-shot, so a second hit or dash sweep adds nothing.
        if (scoreable == true)
        {
            scoreable = false;
            controller.Score(scoreValue);

            if (meshRenderer != null)
            {
                meshRenderer.materials[0] = inactiveMaterial;
                meshRenderer.material = inactiveMaterial;
            }

            if(skinnedMeshRenderer != null)
            {
                skinnedMeshRenderer.materials[0] = inactiveMaterial;
                skinnedMeshRenderer.material = inactiveMaterial;
            }

            gameObject.tag = "0Point";
        }
    }
}
