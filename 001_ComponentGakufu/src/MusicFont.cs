/*
 * Holds, as one Unity asset, the sprites, vector fonts, colours and engraving sizes used to draw
 * notation. They are grouped into serializable nested structs, one per symbol family. Several
 * structs turn MusicXML-style values into a sprite or a text string: accidentals, articulation
 * names, clef signs, flag counts, note types, notehead values, octave numbers, ornaments and time
 * symbols. Input with no match gives null or a fixed default sprite. The notehead lookup also
 * returns stem offsets through out parameters, and these depend on the head shape.
 * GetNoteheadSprite is the entry point that chooses between the rest table and the notehead table.
 */
using Component_MusicXml;
using Component_Vector;
using UnityEngine;

namespace Component_Gakufu
{
  /// <summary>
  /// CreateAssetMenu lets instances be created from the Unity editor's Assets menu, and the nested
  /// structs are marked Serializable so their public fields can be filled in the inspector.
  /// </summary>
  [CreateAssetMenu]
  public class MusicFont : ScriptableObject
  {
    /// <summary>
    /// Accidentals are available both as text drawn with Font and as three separate sprites.
    /// </summary>
    [System.Serializable]
    public struct AccidentalsData
    {
      public VectorFont Font;
      public Sprite SharpSprite;
      public Sprite FlatSprite;
      public Sprite NaturalSprite;


      /// <summary>
      /// Returns the characters to draw with Font for an accidental. Compound values join two
      /// characters, so SharpSharp gives "#x" and NaturalFlat gives "nb". Any value without a case
      /// returns null, so callers must expect null for the remaining accidental kinds.
      /// </summary>
      public string GetText(AccidentalValue accidentalValue)
      {
        switch (accidentalValue)
        {
          case AccidentalValue.Sharp:
            return "#";

          case AccidentalValue.Natural:
            return "n";

          case AccidentalValue.Flat:
            return "b";

          case AccidentalValue.DoubleFlat:
            return "B";

          case AccidentalValue.DoubleSharp:
            return "x";

          case AccidentalValue.TripleSharp:
            return "x";

          case AccidentalValue.TripleFlat:
            return "B";

          case AccidentalValue.SharpSharp:
            return "#x";

          case AccidentalValue.FlatFlat:
            return "bB";

          case AccidentalValue.NaturalSharp:
            return "n#";

          case AccidentalValue.NaturalFlat:
            return "nb";

          default:
            return null;
        }
      }
    }


    [System.Serializable]
    public struct ArticulationsData
    {
      public Sprite AccentAboveSprite;
      public Sprite StaccatoAboveSprite;
      public Sprite TenutoAboveSprite;
      public Sprite StaccatissimoAboveSprite;
      public Sprite StaccatissimoBelowSprite;
      public Sprite SpiccatoAboveSprite;
      public Sprite SpiccatoBelowSprite;
      public Sprite StrongAccentAboveSprite;
      public Sprite StrongAccentBelowSprite;
      public Sprite OpenSprite;
      public Sprite ClosedSprite;
      public Sprite UpBowSprite;
      public Sprite DownBowSprite;
      public Sprite FermataNormalAboveSprite;
      public Sprite FermataNormalBelowSprite;
      public Sprite FermataAngledAboveSprite;
      public Sprite FermataAngledBelowSprite;
      public Sprite FermataSquaredAboveSprite;
      public Sprite FermataSquaredBelowSprite;
      public Sprite PluckedSnapPizzicatoAboveSprite;
      public Sprite BreathMarkSprite;
      public Sprite CaesuraSprite;


      /// <summary>
      /// Maps an articulation element name to its sprite, matching the exact string. Only direction
      /// == 1 selects an Above variant; any other value, such as 0 or -1, selects the Below
      /// variant. Symbols that have a single sprite ignore direction. Names with no case return
      /// null.
      /// </summary>
      public Sprite GetSprite(string text, int direction)
      {
        switch (text)
        {
          case "accent":
            return AccentAboveSprite;

          case "staccato":
            return StaccatoAboveSprite;

          case "tenuto":
            return TenutoAboveSprite;

          case "staccatissimo":
            return direction == 1 ? StaccatissimoAboveSprite : StaccatissimoBelowSprite;

          case "spiccato":
            return direction == 1 ? SpiccatoAboveSprite : SpiccatoBelowSprite;

          case "strong-accent":
            return direction == 1 ? StrongAccentAboveSprite : StrongAccentBelowSprite;

          case "open":
            return OpenSprite;

          case "closed":
            return ClosedSprite;

          case "up-bow":
            return UpBowSprite;

          case "down-bow":
            return DownBowSprite;

          // Fermatas are looked up by a combined name such as "fermata-angled", not by the bare
          // shape.
          case "fermata-normal":
            return direction == 1 ? FermataNormalAboveSprite : FermataNormalBelowSprite;

          case "fermata-angled":
            return direction == 1 ? FermataAngledAboveSprite : FermataAngledBelowSprite;

          case "fermata-square":
            return direction == 1 ? FermataSquaredAboveSprite : FermataSquaredBelowSprite;

          case "snap-pizzicato":
            return PluckedSnapPizzicatoAboveSprite;

          case "breath-mark":
            return BreathMarkSprite;

          case "caesura":
            return CaesuraSprite;

          default:
            return null;
        }
      }
    }


    [System.Serializable]
    public struct ClefsData
    {
      public Sprite TabSmallClefSprite;
      public Sprite PercussionClefSprite;
      public Sprite TrebleClefSprite;
      public Sprite BassClefSprite;
      public Sprite AltoClefSprite;
      public Sprite TabClefSprite;
      public Sprite EightSprite;
      public Sprite FifteenSprite;


      /// <summary>
      /// staffLines matters only for TAB: 4 or fewer lines selects TabSmallClefSprite, while 5 or
      /// more, e.g. 6, selects TabClefSprite. Any sign without a case falls back to the treble clef
      /// sprite, so this method never returns null when the sprites are assigned.
      /// </summary>
      public Sprite GetSprite(ClefSign clefSign, int staffLines)
      {
        switch (clefSign)
        {
          case ClefSign.G:
            return TrebleClefSprite;

          case ClefSign.C:
            return AltoClefSprite;

          case ClefSign.F:
            return BassClefSprite;

          case ClefSign.TAB:
            return staffLines <= 4 ? TabSmallClefSprite : TabClefSprite;

          case ClefSign.Percussion:
            return PercussionClefSprite;

          default:
            return TrebleClefSprite;
        }
      }
    }


    [System.Serializable]
    public struct FlagsData
    {
      public Sprite _8thDownSprite;
      public Sprite _8thUpSprite;
      public Sprite _16thDownSprite;
      public Sprite _16thUpSprite;
      public Sprite _32ndDownSprite;
      public Sprite _32ndUpSprite;
      public Sprite _64thDownSprite;
      public Sprite _64thUpSprite;
      public Sprite _128thDownSprite;
      public Sprite _128thUpSprite;
      public Sprite _256thDownSprite;
      public Sprite _256thUpSprite;
      public Sprite _512thDownSprite;
      public Sprite _512thUpSprite;
      public Sprite _1024thDownSprite;
      public Sprite _1024thUpSprite;


      /// <summary>
      /// count is the number of flags: 1 gives the eighth-note flag, and each step up halves the
      /// value, up to 8 for the 1024th. A count of 0, a negative count or one above 8 falls out of
      /// the switch and returns null, for both stem directions.
      /// </summary>
      public Sprite GetSprite(int count, bool up)
      {
        if (up)
        {
          switch (count)
          {
            case 1:
              return _8thUpSprite;

            case 2:
              return _16thUpSprite;

            case 3:
              return _32ndUpSprite;

            case 4:
              return _64thUpSprite;

            case 5:
              return _128thUpSprite;

            case 6:
              return _256thUpSprite;

            case 7:
              return _512thUpSprite;

            case 8:
              return _1024thUpSprite;
          }
        }
        else
        {
          switch (count)
          {
            case 1:
              return _8thDownSprite;

            case 2:
              return _16thDownSprite;

            case 3:
              return _32ndDownSprite;

            case 4:
              return _64thDownSprite;

            case 5:
              return _128thDownSprite;

            case 6:
              return _256thDownSprite;

            case 7:
              return _512thDownSprite;

            case 8:
              return _1024thDownSprite;
          }
        }

        return null;
      }
    }


    [System.Serializable]
    public struct NoteheadsData
    {
      public Sprite BlackSprite;
      public Sprite LongSprite;
      public Sprite MaximaSprite;
      public Sprite EmptyWholeSprite;
      public Sprite EmptyWholeBorderSprite;
      public Sprite EmptyHalfSprite;
      public Sprite EmptyHalfBorderSprite;
      public Sprite DoubleWholeSprite;
      public Sprite HalfSprite;
      public Sprite ParenthesisLeftSprite;
      public Sprite ParenthesisRightSprite;
      public Sprite WholeSprite;
      public Sprite XBlackSprite;
      public Sprite CircleXSprite;
      public Sprite XOrnateSprite;
      public Sprite XOrnateEllipseSprite;
      public Sprite SlashBlack;
      public Sprite SlashWhiteHalf;
      public Sprite SlashWhiteWhole;
      public Sprite SlashedBlack1Sprite;
      public Sprite SlashedBlack2Sprite;
      public Sprite SlashedDoubleWhole1Sprite;
      public Sprite SlashedDoubleWhole2Sprite;
      public Sprite SlashedHalf1Sprite;
      public Sprite SlashedHalf2Sprite;
      public Sprite SlashedWhole1Sprite;
      public Sprite SlashedWhole2Sprite;
      public Sprite SquareBlackSprite;
      public Sprite SquareWhiteSprite;
      public Sprite TriangleDownBlackSprite;
      public Sprite TriangleDownWhiteSprite;
      public Sprite TriangleUpBlackSprite;
      public Sprite TriangleUpWhiteSprite;
      public Sprite DiamondBlackSprite;
      public Sprite DiamondWhiteSprite;
      public Sprite NoneSprite;


      /// <summary>
      /// Chooses a head sprite and the stem offsets that go with it. All three offsets are zeroed
      /// first, so any branch that does not set an offset returns 0 for it. A null notehead value
      /// is treated as Normal, which has no case in the switch below. Normal therefore falls
      /// through to the note-type lookup at the end, as do any values not listed.
      /// </summary>
      public Sprite GetSprite(NoteTypeValue noteType, NoteheadValue? noteheadValue, YesNo? filled, out float stemUpOffsetY, out float stemDownOffsetY, out float stemOffsetX)
      {
        stemUpOffsetY   = 0;
        stemDownOffsetY = 0;
        stemOffsetX     = 0;

        if (noteheadValue == null)
        {
          noteheadValue = NoteheadValue.Normal;
        }


        // if notehead textual data is specified
        if (noteheadValue != null)
        {
          // return it's representation
          switch (noteheadValue)
          {
            case (NoteheadValue.None):
              return NoneSprite;

            case (NoteheadValue.X):
              // Breve, whole and half notes get the hollow variant and shorter values get the
              // filled one; most shapes below follow this pattern. Hollow X heads use
              // CircleXSprite with no offsets. Filled X heads lower both stem ends by 0.425.
              if (noteType == NoteTypeValue.Breve || noteType == NoteTypeValue._Whole || noteType == NoteTypeValue._Half)
              {
                return CircleXSprite;
              }
              else
              {
                stemUpOffsetY   = -0.425f;
                stemDownOffsetY = -0.425f;
                return XBlackSprite;
              }


            // Same split as X, using the ornate X sprites, with the same 0.425 stem offset for
            // short values.
            case (NoteheadValue.XCircle):
              if (noteType == NoteTypeValue.Breve || noteType == NoteTypeValue._Whole || noteType == NoteTypeValue._Half)
              {
                return XOrnateEllipseSprite;
              }
              else
              {
                stemUpOffsetY   = -0.425f;
                stemDownOffsetY = -0.425f;
                return XOrnateSprite;
              }


            // Both values use CircleXSprite for every note type and leave the offsets at zero.
            case (NoteheadValue.CircleX):
            case (NoteheadValue.CircleDot):
              return CircleXSprite;


            // An explicit filled attribute takes priority over duration: Yes gives the black
            // diamond and No the white one. Only when filled is absent does the note type decide,
            // so a quarter note with filled = No still gets DiamondWhiteSprite.
            case (NoteheadValue.Diamond):
              if (filled != null)
              {
                return filled == YesNo.Yes ? DiamondBlackSprite : DiamondWhiteSprite;
              }
              else
              {
                if (noteType == NoteTypeValue.Breve || noteType == NoteTypeValue._Whole || noteType == NoteTypeValue._Half)
                {
                  return DiamondWhiteSprite;
                }
                else
                {
                  return DiamondBlackSprite;
                }
              }


            case (NoteheadValue.Square):
              if (noteType == NoteTypeValue.Breve || noteType == NoteTypeValue._Whole || noteType == NoteTypeValue._Half)
              {
                return SquareWhiteSprite;
              }
              else
              {
                return SquareBlackSprite;
              }


            // Both triangle values set the same offsets, -0.405 for both stem ends and -0.45
            // sideways. TriangleInverted draws the TriangleUp sprites, and Inverted_Triangle draws
            // the TriangleDown sprites.
            case (NoteheadValue.TriangleInverted):
              stemUpOffsetY   = -0.405f;
              stemDownOffsetY = -0.405f;
              stemOffsetX     = -0.45f;

              if (noteType == NoteTypeValue.Breve || noteType == NoteTypeValue._Whole || noteType == NoteTypeValue._Half)
              {
                return TriangleUpWhiteSprite;
              }
              else
              {
                return TriangleUpBlackSprite;
              }

            case (NoteheadValue.Inverted_Triangle):
              stemUpOffsetY   = -0.405f;
              stemDownOffsetY = -0.405f;
              stemOffsetX     = -0.45f;

              if (noteType == NoteTypeValue.Breve || noteType == NoteTypeValue._Whole || noteType == NoteTypeValue._Half)
              {
                return TriangleDownWhiteSprite;
              }
              else
              {
                return TriangleDownBlackSprite;
              }


            // Arrow heads reuse the triangle sprites. Their vertical offsets have opposite signs
            // per stem direction: for a down arrow the up stem gets +0.485 and the down stem
            // -0.485, and the up-arrow case below mirrors these values.
            case (NoteheadValue.Arrow_Down):
            case (NoteheadValue.Down_Arrow):
              stemUpOffsetY   = 0.485f;
              stemDownOffsetY = -0.485f;

              if (noteType == NoteTypeValue.Breve || noteType == NoteTypeValue._Whole || noteType == NoteTypeValue._Half)
              {
                return TriangleUpWhiteSprite;
              }
              else
              {
                return TriangleUpBlackSprite;
              }


            case (NoteheadValue.Arrow_Up):
            case (NoteheadValue.Up_Arrow):
              stemUpOffsetY   = -0.485f;
              stemDownOffsetY = 0.485f;

              if (noteType == NoteTypeValue.Breve || noteType == NoteTypeValue._Whole || noteType == NoteTypeValue._Half)
              {
                return TriangleDownWhiteSprite;
              }
              else
              {
                return TriangleDownBlackSprite;
              }


            // Slashed heads tell four durations apart: breve, whole, half, and everything shorter,
            // which uses the black sprite. Both Slashed1 and Slashed2 shift the stem sideways by
            // -0.17.
            case (NoteheadValue.Slashed1):
              stemOffsetX = -0.17f;

              if (noteType == NoteTypeValue.Breve)
              {
                return SlashedDoubleWhole1Sprite;
              }
              else if (noteType == NoteTypeValue._Whole)
              {
                return SlashedWhole1Sprite;
              }
              else if (noteType == NoteTypeValue._Half)
              {
                return SlashedHalf1Sprite;
              }
              else
              {
                return SlashedBlack1Sprite;
              }


            case (NoteheadValue.Slashed2):
              stemOffsetX = -0.17f;

              if (noteType == NoteTypeValue.Breve)
              {
                return SlashedDoubleWhole2Sprite;
              }
              else if (noteType == NoteTypeValue._Whole)
              {
                return SlashedWhole2Sprite;
              }
              else if (noteType == NoteTypeValue._Half)
              {
                return SlashedHalf2Sprite;
              }
              else
              {
                return SlashedBlack2Sprite;
              }


            // Breve and whole share the white whole slash. Every slash head lowers both stem ends
            // by 0.5.
            case NoteheadValue.Slash:
              stemUpOffsetY = stemDownOffsetY = -0.5f;

              if (noteType == NoteTypeValue.Breve || noteType == NoteTypeValue._Whole)
              {
                return SlashWhiteWhole;
              }
              else if (noteType == NoteTypeValue._Half)
              {
                return SlashWhiteHalf;
              }
              else
              {
                return SlashBlack;
              }
          }
        }


        // Only Normal or unlisted notehead values reach this point. Long and maxima heads lower
        // both stem ends by 0.15, and all other types keep zero offsets.
        if (noteType == NoteTypeValue._Long || noteType == NoteTypeValue.Maxima)
        {
          stemUpOffsetY = stemDownOffsetY = -0.15f;
        }


        return GetNormalSprite(noteType);
      }


      /// <summary>
      /// Quarter notes, shorter values and any other note type fall to BlackSprite, so this method
      /// never returns null.
      /// </summary>
      Sprite GetNormalSprite(NoteTypeValue noteType)
      {
        // else return notehead based on the notes note type
        switch (noteType)
        {
          case NoteTypeValue.Maxima:
            return MaximaSprite;

          case NoteTypeValue._Long:
            return LongSprite;

          case NoteTypeValue.Breve:
            return DoubleWholeSprite;

          case NoteTypeValue._Whole:
            return WholeSprite;

          case NoteTypeValue._Half:
            return HalfSprite;

          default:
            return BlackSprite;
        }
      }
    }


    [System.Serializable]
    public struct OctavesData
    {
      public Sprite OttavaSprite;
      public Sprite QuindicesimaSprite;
      public Sprite VentiduesimaSprite;


      /// <summary>
      /// 22 selects the ventiduesima sprite and 15 the quindicesima sprite. Any other number, such
      /// as 8, 0 or a negative value, selects the ottava sprite.
      /// </summary>
      public Sprite GetSprite(int number)
      {
        if (number == 22)
        {
          return VentiduesimaSprite;
        }
        else if (number == 15)
        {
          return QuindicesimaSprite;
        }
        else
        {
          return OttavaSprite;
        }
      }
    }


    [System.Serializable]
    public struct OrnamentsData
    {
      public Sprite MordentSprite;
      public Sprite ShortTrillSprite;
      public Sprite TrillSprite;
      public Sprite TurnSprite;
      public Sprite TurnInvertedSprite;
      public Sprite TurnSlashSprite;
      public Sprite TurnUpSprite;
      public Sprite TurnUpSSprite;


      /// <summary>
      /// Only the element name "inverted-mordent" selects ShortTrillSprite; every other mordent
      /// uses MordentSprite.
      /// </summary>
      public Sprite GetSprite(Mordent mordent)
      {
        return mordent.ElementName == "inverted-mordent" ? ShortTrillSprite : MordentSprite;
      }


      /// <summary>
      /// A slash attribute of Yes returns TurnSlashSprite before the element name is checked.
      /// Without it, the name "inverted-turn" also maps to TurnSlashSprite, and every other turn
      /// maps to TurnSprite.
      /// </summary>
      public Sprite GetSprite(HorizontalTurn horizontalTurn)
      {
        if (horizontalTurn.Slash == YesNo.Yes)
        {
          return TurnSlashSprite;
        }

        return horizontalTurn.ElementName == "inverted-turn" ? TurnSlashSprite : TurnSprite;
      }


      /// <summary>
      /// Matches the direction text exactly and case-sensitively, since it uses string ==. Any
      /// other text, or null, returns null.
      /// </summary>
      public Sprite GetSprite(string otherDirection)
      {
        if (otherDirection == "Reversed turn")
        {
          return TurnInvertedSprite;
        }

        if (otherDirection == "Trill")
        {
          return TrillSprite;
        }

        return null;
      }
    }


    [System.Serializable]
    public struct RestsData
    {
      public Sprite MaximaSprite;
      public Sprite LongSprite;
      public Sprite BreveSprite;
      public Sprite WholeSprite;
      public Sprite HalfSprite;
      public Sprite QuarterSprite;
      public Sprite _8thSprite;
      public Sprite _16thSprite;
      public Sprite _32ndSprite;
      public Sprite _64thSprite;
      public Sprite _128thSprite;
      public Sprite _256thSprite;
      public Sprite _512thSprite;
      public Sprite _1024thSprite;


      /// <summary>
      /// Rest sprite for a note type; a note type without a case returns null.
      /// </summary>
      public Sprite GetSprite(NoteTypeValue noteType)
      {
        switch (noteType)
        {
          case NoteTypeValue.Maxima:
            return MaximaSprite;

          case NoteTypeValue._Long:
            return LongSprite;

          case NoteTypeValue.Breve:
            return BreveSprite;

          case NoteTypeValue._Whole:
            return WholeSprite;

          case NoteTypeValue._Half:
            return HalfSprite;

          case NoteTypeValue._Quarter:
            return QuarterSprite;

          case NoteTypeValue._Eighth:
            return _8thSprite;

          case NoteTypeValue._16th:
            return _16thSprite;

          case NoteTypeValue._32nd:
            return _32ndSprite;

          case NoteTypeValue._64th:
            return _64thSprite;

          case NoteTypeValue._128th:
            return _128thSprite;

          case NoteTypeValue._256th:
            return _256thSprite;

          case NoteTypeValue._512th:
            return _512thSprite;

          case NoteTypeValue._1024th:
            return _1024thSprite;

          default:
            return null;
        }
      }
    }


    [System.Serializable]
    public struct TimeSignaturesData
    {
      public Sprite CommonSprite;
      public Sprite CutSprite;
      public VectorFont Font;


      /// <summary>
      /// Only Common and Cut have their own sprites. A null symbol or any other symbol also returns
      /// CommonSprite, so this method never signals "no symbol". Whether to draw a symbol instead
      /// of digits has to be decided before calling it.
      /// </summary>
      public Sprite GetSprite(TimeSymbol? timeSymbol)
      {
        // determine the sprite to use
        if (timeSymbol != null)
        {
          switch (timeSymbol.Value)
          {
            case TimeSymbol.Common:
              return CommonSprite;
            case TimeSymbol.Cut:
              return CutSprite;
          }
        }

        return CommonSprite;
      }
    }


    [System.Serializable]
    public struct DotsData
    {
      public Sprite RepeatSprite;
      public Sprite AugmentationSprite;
    }


    [System.Serializable]
    public struct DynamicsData
    {
      public VectorFont Font;
    }


    [System.Serializable]
    public struct EngravingDefaultsData
    {
      public float StaffLineThickness;
      public float StemThickness;
      public float BeamThickness;
      public float BeamSpacing;
      public float LegerLineThickness;
      public float LegerLineExtension;
      public float SlurEndpointThickness;
      public float SlurMidpointThickness;
      public float TieEndpointThickness;
      public float TieMidpointThickness;
      public float ThinBarlineThickness;
      public float ThickBarlineThickness;
      public float DashedBarlineThickness;
      public float DashedBarlineDashLength;
      public float DashedBarlineGapLength;
      public float BarlineSeparation;
      public float RepeatBarlineDotSeparation;
      public float BracketThickness;
      public float SubBracketThickness;
      public float HairpinThickness;
      public float OctaveLineThickness;
      public float PedalLineThickness;
      public float RepeatEndingLineThickness;
      public float ArrowShaftThickness;
      public float LyricLineThickness;
      public float TextEnclosureThickness;
      public float TupletBracketThickness;
    }


    [System.Serializable]
    public struct FingeringsData
    {
      public VectorFont Font;
    }


    [System.Serializable]
    public struct GuitarStringsData
    {
      public VectorFont Font;
    }


    [System.Serializable]
    public struct MetronomeNotesData
    {
      public Sprite _8thUpSprite;
      public Sprite _16thUpSprite;
      public Sprite _32ndUpSprite;
      public Sprite _64thUpSprite;
      public Sprite HalfUpSprite;
      public Sprite QuarterUpSprite;
      public Sprite WholeSprite;
      public Sprite HalfLegerLineSprite;
      public Sprite WholeLegerLineSprite;
    }


    [System.Serializable]
    public struct NotationsData
    {
      public Sprite ArpeggiatoSprite;
      public Sprite ArpeggiatoUpSprite;
      public Sprite ArpeggiatoDownSprite;
      public Sprite RightHandTapSprite;
      public Sprite VibratoSprite;
      public Sprite TremoloSprite;
      public Sprite BendArrowSprite;
    }


    [System.Serializable]
    public struct PedalData
    {
      public Sprite PedalOnSprite;
      public Sprite PedalOffSprite;
    }


    [System.Serializable]
    public struct StavesData
    {
      public Sprite BraceSprite;
      public Sprite BracketTopSprite;
      public Sprite BracketBottomSprite;
    }


    [System.Serializable]
    public struct SymbolsData
    {
      public Sprite ArrowUpSprite;
      public Sprite ArrowDownSprite;
    }


    [System.Serializable]
    public struct TupletsData
    {
      public VectorFont Font;
    }


    public AccidentalsData Accidentals;
    public Sprite AntiAliasLineSprite;
    public ArticulationsData Articulations;
    public Sprite CircleSprite;
    public ClefsData Clefs;
    public Color32 Color;
    public DotsData Dots;
    public DynamicsData Dynamics;
    public VectorFont EducationalFont;
    public EngravingDefaultsData EngravingDefaults;
    public FingeringsData Fingerings;
    public FlagsData Flags;
    public GuitarStringsData GuitarStrings;
    public VectorFont HarmonyFont;
    public VectorFont LyricFont;
    public MetronomeNotesData MetronomeNotes;
    public NotationsData Notations;
    public NoteheadsData Noteheads;
    public OctavesData Octaves;
    public OrnamentsData Ornaments;
    public Color32 PaperColor;
    public PedalData Pedals;
    public RestsData Rests;
    /// <summary>
    /// BarlinesRenderer uses this as the extra gap added when a dashed barline with dots is split
    /// around a measure header.
    /// </summary>
    public float SpaceHeight;
    public StavesData Staves;
    public SymbolsData Symbols;
    public VectorFont TextFont;
    public TimeSignaturesData TimeSignature;
    public TupletsData Tuplets;
    public Sprite WhiteSprite;


    /// <summary>
    /// The offsets are assigned before the conditional because the rest branch never writes them,
    /// and C# requires out parameters to be set on every path. Rests therefore always report zero
    /// offsets. For notes, Noteheads.GetSprite overwrites all three offsets with its own values.
    /// </summary>
    public Sprite GetNoteheadSprite(NoteTypeValue noteType, bool isRest, NoteheadValue? noteheadValue, YesNo? filled, out float stemUpOffsetY, out float stemDownOffsetY, out float stemOffsetX)
    {
      stemUpOffsetY   = 0;
      stemDownOffsetY = 0;
      stemOffsetX     = 0;

      return isRest ? Rests.GetSprite(noteType) : Noteheads.GetSprite(noteType, noteheadValue, filled, out stemUpOffsetY, out stemDownOffsetY, out stemOffsetX);
    }
  }
}
