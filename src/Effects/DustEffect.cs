using UnityEngine;

namespace Assets.Scripts.Effects
{
  /// <summary>
  /// A puff of dust cloned from a scene template. It plays the clip named as the template once
  /// and then destroys itself.
  /// </summary>
  public class DustEffect
  {
    /// <param name="templateName">Scene object to clone; also the clip played.</param>
    /// <param name="facesRight">Direction the puff faces; it is mirrored when false.</param>
    /// <param name="normalGravity">Upside down when false.</param>
    /// <param name="bothSides">Adds a mirrored second puff, as when landing without moving.</param>
    public DustEffect(string templateName, float x, float y, float z, bool facesRight, bool normalGravity, bool bothSides = false)
    {
      GameObject templateObject = GameObject.Find(templateName);
      if (templateObject == null) return;
      tk2dSpriteAnimator template = templateObject.GetComponent<tk2dSpriteAnimator>();
      if (template == null) return;

      Spawn(template, templateName, new Vector3(x, y, z), facesRight, normalGravity);
      if (bothSides)
        Spawn(template, templateName, new Vector3(x, y, z), !facesRight, normalGravity);
    }

    private static void Spawn(tk2dSpriteAnimator template, string clipName, Vector3 position, bool facesRight, bool normalGravity)
    {
      tk2dSpriteAnimator dust = Object.Instantiate(template, position, Quaternion.identity);
      dust.gameObject.SetActive(true);
      dust.Sprite.FlipX = !facesRight;
      dust.Sprite.FlipY = !normalGravity;
      dust.AnimationCompleted = (animator, clip) => Object.Destroy(animator.gameObject);
      dust.Play(clipName);
    }
  }
}
