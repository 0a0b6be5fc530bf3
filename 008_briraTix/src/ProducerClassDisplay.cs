/*
 * Shows a class's title with one of three state icons and a label, chosen from whether the user is
 * enrolled and whether the class is complete; ClearData drops the class before the object goes
 * back to its pool.
 */
using UnityEngine.UI;
using briraTix.Dalnodex.Models;

public class ProducerClassDisplay : DisplayObject
{
	[UnityEngine.SerializeField]
	private Text tittle;

	[UnityEngine.SerializeField]
	private Text description;

	[UnityEngine.SerializeField]
	private Image completedImage;

	[UnityEngine.SerializeField]
	private Image privateImage;

	[UnityEngine.SerializeField]
	private Image publicImage;

    protected ClassInfo classInfo;

	protected override void Initialize()
	{
		base.Initialize();

        classInfo = (ClassInfo)Data.ObjectData;

		tittle.text = classInfo.title;



		// Exactly one icon ends up enabled. Enrolled with completion 100 shows the completed icon,
		// enrolled below 100 shows the public icon, both labelled "Free Class". Not enrolled shows
		// the private icon labelled "Private Class", whatever the completion value.
		if (classInfo.isUserEnrolled && classInfo.completion == 100)
		{
			description.text = "Free Class";

			completedImage.enabled = true;
            privateImage.enabled = false;
            publicImage.enabled = false;
		}
		else if(classInfo.isUserEnrolled)
		{
            description.text = "Free Class";

            completedImage.enabled = false;
            privateImage.enabled = false;
            publicImage.enabled = true;
        }
		else
        {
			description.text = "Private Class";

			completedImage.enabled = false;
            privateImage.enabled = true;
            publicImage.enabled = false;
		}
		
	}

    public override void ClearData()
    {
        base.ClearData();
        this.classInfo = null; 
	}

	public override void Recycle()
	{
        ClearData();
        PoolManager.instance.Recycle(PoolManager.PoolType.CLASS_PRODUCER_INFO_DISPLAY, gameObject); 
	}
}
