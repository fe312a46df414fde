/*
 * Builds the credits scroll once in Start by stacking sections into an AutoVerticalLayout: the top
 * logo, a fixed text line, the version string, each credit group from creditData, then the end
 * logo, all separated by fixed gaps. CreateSections runs last, after every section is queued.
 */
using System;
using UnityEngine;

public class CreditsPopUp : PopUp
{
    public AutoVerticalLayout autoLayout;
    [Path(PathAttribute.PresetPath.Resources)]
    public string logoPrefabPath;
    public tk2dTextMesh creditsTitleTextMeshPrefab;
    public tk2dTextMesh creditsNameTextMeshPrefab;
    public CreditData[] creditData;
    public string endLogoPrefabPath;

    protected override void Start()
    {
        //logo

        GameObjectLayoutSection section00 = new GameObjectLayoutSection(){
            gameObjectPrefab = Resources.Load(logoPrefabPath) as GameObject,
            width = 593,
            height = 148
        };
        // Image sections go straight into the sections list with explicit sizes, while text
        // sections use AppendSection.
        autoLayout.sections.Add(section00);

        autoLayout.AppendSpace(10);

        autoLayout.AppendSection(new tk2dTextMeshLayoutSection(){
            textMeshPrefab = creditsNameTextMeshPrefab,
            textAnchor = TextAnchor.MiddleCenter,
            isLocalizedText = false,
            text = "www.evmevan.com"
        });

        autoLayout.AppendSpace(10);

        autoLayout.AppendSection(new tk2dTextMeshLayoutSection(){
            textMeshPrefab = creditsTitleTextMeshPrefab,
            textAnchor = TextAnchor.MiddleCenter,
            isLocalizedText = false,
            text = MonoSingleton<GameVersion>.Instance.GetVersionString()
        });

        autoLayout.AppendSpace(50);

        //credits

        for(int i = 0; i < creditData.Length; i++)
        {
            autoLayout.AppendSection(new tk2dTextMeshLayoutSection(){
                textMeshPrefab = creditsTitleTextMeshPrefab,
                textAnchor = TextAnchor.MiddleCenter,
                isLocalizedText = true,
                localizationId = creditData[i].titleLocalizedId,
                localizationSheetName = "Game"
            });
            autoLayout.AppendSpace(18);

            // Names get 8-unit gaps only between them. For example, three names give title, 18,
            // name, 8, name, 8, name, then 50 after the group.
            for (int j = 0; j < creditData[i].names.Length; j++)
            {
                autoLayout.AppendSection(new tk2dTextMeshLayoutSection(){
                    textMeshPrefab = creditsNameTextMeshPrefab,
                    textAnchor = TextAnchor.MiddleCenter,
                    isLocalizedText = false,
                    text = creditData[i].names[j]
                });

                if (j != creditData[i].names.Length - 1)
                {
                    autoLayout.AppendSpace(8);
                }
            }

            autoLayout.AppendSpace(50);
        }

        // Adds to the last group's 50 for a wider gap before the end logo.
        autoLayout.AppendSpace(50);

        //endLogo

        GameObjectLayoutSection section99 = new GameObjectLayoutSection(){
            gameObjectPrefab = Resources.Load(endLogoPrefabPath) as GameObject,
            width = 480,
            height = 190
        };
        autoLayout.sections.Add(section99);

        autoLayout.AppendSpace(20);

        autoLayout.CreateSections();
    }

	/// <summary>
	/// Serializable so groups can be filled in the Inspector. titleLocalizedId is looked up in the
	/// Game sheet, and names are shown as written.
	/// </summary>
	[Serializable]
	public class CreditData
	{
		public string titleLocalizedId;
		public string[] names;
	}
}
