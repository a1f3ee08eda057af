/*
 * Maps each resource tag to the record class that parses it, and hands out one shared Template
 * object per tag from a static cache. GetTemplate is the only way to get a Template. That object
 * then gives the tag, a display name built on first use, the type of its record class, and
 * ReadInstance, which passes a FileReader to that class's constructor. ReadInstance and the Type
 * property each hold their own switch over the same tags, so a tag added to one must be added to
 * the other with the matching class. HasChildren reflects over Type's public properties once and
 * caches the answer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Syvara.Files
{
    /// <summary>
    /// Holds only the tag and two caches derived from it, so one object per tag can serve every
    /// caller.
    /// </summary>
    public class Template
    {
        /// <summary>
        /// Static cache keyed by tag. Entries are added on first request and never removed, so it
        /// grows to at most one entry per distinct tag value asked for. Because GetTemplate always
        /// goes through this cache and the constructor is private, two Templates for the same tag
        /// are always the same reference.
        /// </summary>
        private static readonly Dictionary<TemplateTag, Template> templates = new Dictionary<TemplateTag, Template>();

        /// <summary>
        /// Set once by the constructor and never reassigned; every other member derives its answer
        /// from it.
        /// </summary>
        private TemplateTag tag;
        /// <summary>
        /// Cached display name; null until Name is first read.
        /// </summary>
        private string name;

        /// <summary>
        /// Returns the cached Template for code, creating and storing it on first use. For example,
        /// two calls with TemplateTag.ABNA return the same object, and the second call does only
        /// the dictionary lookup. Any TemplateTag value is accepted here, even one missing from the
        /// switches below; such a Template only fails later, when ReadInstance throws or Type
        /// yields null.
        /// </summary>
        public static Template GetTemplate(TemplateTag code)
        {
            Template result;
            // A hit returns the stored object without allocating; a miss builds one and stores it
            // so later calls reuse it.
            if (!templates.TryGetValue(code, out result))
            {
                // Built only on a miss, so each tag's Template is constructed at most once.
                result = new Template(code);
                templates.Add(code, result);
            }

            return result;
        }

        /// <summary>
        /// Private so that GetTemplate is the only way to build a Template, which keeps the
        /// one-object-per-tag rule held by the cache.
        /// </summary>
        private Template(TemplateTag tag)
        {
            this.tag = tag;
        }

        /// <summary>
        /// Built on first read from the enum's ToString, which yields the member name, such as
        /// "ABNA", for defined values and the decimal number for values outside the enum. The
        /// string is computed once and reused.
        /// </summary>
        public string Name
        {
            get
            {
                if (name == null)
                    name = tag.ToString();

                return name;
            }
        }

        /// <summary>
        /// Returns the tag the template was created for; unlike Name it needs no cache.
        /// </summary>
        public TemplateTag Tag { get { return tag; } }

        /// <summary>
        /// Builds the record for this template's tag by handing reader to that record class's
        /// constructor, which does the parsing. The reader must therefore be positioned where that
        /// record's data begins, and how far it advances depends on the class. Each case pairs a
        /// tag with the class of the same name plus Instance, and the list must agree with the one
        /// in Type.
        /// </summary>
        internal Instance ReadInstance(FileReader reader)
        {
            // The lookup is by value, so the order of the cases has no effect on which branch
            // runs. Keeping both switches in the same order makes it easier to check that they
            // agree.
            switch (tag)
            {
                // Example: a record tagged ABNA is parsed by new ABNAInstance(reader), and Type
                // reports typeof(ABNAInstance) for the same tag.
                case TemplateTag.ABNA:
                    return new ABNAInstance(reader);
                case TemplateTag.AGDB:
                    return new AGDBInstance(reader);
                case TemplateTag.AGQC:
                    return new AGQCInstance(reader);
                case TemplateTag.AGQG:
                    return new AGQGInstance(reader);
                case TemplateTag.AGQR:
                    return new AGQRInstance(reader);
                case TemplateTag.AISA:
                    return new AISAInstance(reader);
                case TemplateTag.AITR:
                    return new AITRInstance(reader);
                case TemplateTag.AKAA:
                    return new AKAAInstance(reader);
                case TemplateTag.AKBA:
                    return new AKBAInstance(reader);
                case TemplateTag.AKBP:
                    return new AKBPInstance(reader);
                case TemplateTag.AKDA:
                    return new AKDAInstance(reader);
                case TemplateTag.AKEV:
                    return new AKEVInstance(reader);
                case TemplateTag.AKOT:
                    return new AKOTInstance(reader);
                case TemplateTag.AKVA:
                    return new AKVAInstance(reader);
                case TemplateTag.BINA:
                    return new BINAInstance(reader);
                case TemplateTag.CBPI:
                    return new CBPIInstance(reader);
                case TemplateTag.CBPM:
                    return new CBPMInstance(reader);
                case TemplateTag.CONS:
                    return new CONSInstance(reader);
                case TemplateTag.CRSA:
                    return new CRSAInstance(reader);
                case TemplateTag.DOOR:
                    return new DOORInstance(reader);
                case TemplateTag.DPge:
                    return new DPgeInstance(reader);
                case TemplateTag.ENVP:
                    return new ENVPInstance(reader);
                case TemplateTag.FILM:
                    return new FILMInstance(reader);
                case TemplateTag.HPge:
                    return new HPgeInstance(reader);
                case TemplateTag.IDXA:
                    return new IDXAInstance(reader);
                case TemplateTag.IGHH:
                    return new IGHHInstance(reader);
                case TemplateTag.IGPA:
                    return new IGPAInstance(reader);
                case TemplateTag.IGPG:
                    return new IGPGInstance(reader);
                case TemplateTag.IGSA:
                    return new IGSAInstance(reader);
                case TemplateTag.IGSt:
                    return new IGStInstance(reader);
                case TemplateTag.IPge:
                    return new IPgeInstance(reader);
                case TemplateTag.Impt:
                    return new ImptInstance(reader);
                case TemplateTag.KeyI:
                    return new KeyIInstance(reader);
                case TemplateTag.M3GA:
                    return new M3GAInstance(reader);
                case TemplateTag.M3GM:
                    return new M3GMInstance(reader);
                case TemplateTag.Mtrl:
                    return new MtrlInstance(reader);
                case TemplateTag.OBAN:
                    return new OBANInstance(reader);
                case TemplateTag.OBDC:
                    return new OBDCInstance(reader);
                case TemplateTag.OBLS:
                    return new OBLSInstance(reader);
                case TemplateTag.OBOA:
                    return new OBOAInstance(reader);
                case TemplateTag.OFGA:
                    return new OFGAInstance(reader);
                case TemplateTag.ONCC:
                    return new ONCCInstance(reader);
                case TemplateTag.ONCP:
                    return new ONCPInstance(reader);
                case TemplateTag.ONCV:
                    return new ONCVInstance(reader);
                case TemplateTag.ONFA:
                    return new ONFAInstance(reader);
                case TemplateTag.ONGS:
                    return new ONGSInstance(reader);
                case TemplateTag.ONIA:
                    return new ONIAInstance(reader);
                case TemplateTag.ONLD:
                    return new ONLDInstance(reader);
                case TemplateTag.ONLV:
                    return new ONLVInstance(reader);
                case TemplateTag.ONMA:
                    return new ONMAInstance(reader);
                case TemplateTag.ONOA:
                    return new ONOAInstance(reader);
                case TemplateTag.ONSA:
                    return new ONSAInstance(reader);
                case TemplateTag.ONSK:
                    return new ONSKInstance(reader);
                case TemplateTag.ONTA:
                    return new ONTAInstance(reader);
                case TemplateTag.ONVL:
                    return new ONVLInstance(reader);
                case TemplateTag.ONWC:
                    return new ONWCInstance(reader);
                case TemplateTag.OPge:
                    return new OPgeInstance(reader);
                case TemplateTag.OSBD:
                    return new OSBDInstance(reader);
                case TemplateTag.OTIT:
                    return new OTITInstance(reader);
                case TemplateTag.OTLF:
                    return new OTLFInstance(reader);
                case TemplateTag.PLEA:
                    return new PLEAInstance(reader);
                case TemplateTag.PNTA:
                    return new PNTAInstance(reader);
                case TemplateTag.PSUI:
                    return new PSUIInstance(reader);
                case TemplateTag.PSpL:
                    return new PSpLInstance(reader);
                case TemplateTag.PSpc:
                    return new PSpcInstance(reader);
                case TemplateTag.QTNA:
                    return new QTNAInstance(reader);
                case TemplateTag.SNDD:
                    return new SNDDInstance(reader);
                case TemplateTag.SUBT:
                    return new SUBTInstance(reader);
                case TemplateTag.StNA:
                    return new StNAInstance(reader);
                case TemplateTag.TRAC:
                    return new TRACInstance(reader);
                case TemplateTag.TRAM:
                    return new TRAMInstance(reader);
                case TemplateTag.TRAS:
                    return new TRASInstance(reader);
                case TemplateTag.TRBS:
                    return new TRBSInstance(reader);
                case TemplateTag.TRCM:
                    return new TRCMInstance(reader);
                case TemplateTag.TRGA:
                    return new TRGAInstance(reader);
                case TemplateTag.TRGE:
                    return new TRGEInstance(reader);
                case TemplateTag.TRIA:
                    return new TRIAInstance(reader);
                case TemplateTag.TRIG:
                    return new TRIGInstance(reader);
                case TemplateTag.TRMA:
                    return new TRMAInstance(reader);
                case TemplateTag.TRSC:
                    return new TRSCInstance(reader);
                case TemplateTag.TRTA:
                    return new TRTAInstance(reader);
                case TemplateTag.TSFF:
                    return new TSFFInstance(reader);
                case TemplateTag.TSFL:
                    return new TSFLInstance(reader);
                case TemplateTag.TSFT:
                    return new TSFTInstance(reader);
                case TemplateTag.TSGA:
                    return new TSGAInstance(reader);
                case TemplateTag.TStr:
                    return new TStrInstance(reader);
                case TemplateTag.TURR:
                    return new TURRInstance(reader);
                case TemplateTag.TXAN:
                    return new TXANInstance(reader);
                case TemplateTag.TXCA:
                    return new TXCAInstance(reader);
                case TemplateTag.TXMA:
                    return new TXMAInstance(reader);
                case TemplateTag.TXMB:
                    return new TXMBInstance(reader);
                case TemplateTag.TXMP:
                    return new TXMPInstance(reader);
                // TREX comes after TXMP here and in Type. Since case order does not matter, this
                // placement changes nothing.
                case TemplateTag.TREX:
                    return new TREXInstance(reader);
                case TemplateTag.TxtC:
                    return new TxtCInstance(reader);
                case TemplateTag.VCRA:
                    return new VCRAInstance(reader);
                case TemplateTag.WMCL:
                    return new WMCLInstance(reader);
                case TemplateTag.WMDD:
                    return new WMDDInstance(reader);
                case TemplateTag.WMMB:
                    return new WMMBInstance(reader);
                // The tag WMM_ maps to the class WMM_Instance; the underscore is part of both
                // names.
                case TemplateTag.WMM_:
                    return new WMM_Instance(reader);
                case TemplateTag.WPge:
                    return new WPgeInstance(reader);
                default:
                    // Any tag without a case ends here, and no Instance is returned. ToString("x")
                    // on an enum formats its underlying value as hexadecimal, so the message shows
                    // the raw code even when it has no member name. The exception passes up to
                    // whoever is reading the file.
                    throw new InvalidDataException("Unknown template code " + tag.ToString("x"));
            }
        }

        /// <summary>
        /// Gives the same tag-to-class mapping as ReadInstance, but as reflection metadata and
        /// without reading anything; HasChildren depends on it.
        /// </summary>
        public Type Type
        {
            get
            {
                switch (tag)
                {
                    // Each case must name the same class that ReadInstance constructs for that
                    // tag, or HasChildren would describe a different class from the one actually
                    // read.
                    case TemplateTag.ABNA:
                        return typeof(ABNAInstance);
                    case TemplateTag.AGDB:
                        return typeof(AGDBInstance);
                    case TemplateTag.AGQC:
                        return typeof(AGQCInstance);
                    case TemplateTag.AGQG:
                        return typeof(AGQGInstance);
                    case TemplateTag.AGQR:
                        return typeof(AGQRInstance);
                    case TemplateTag.AISA:
                        return typeof(AISAInstance);
                    case TemplateTag.AITR:
                        return typeof(AITRInstance);
                    case TemplateTag.AKAA:
                        return typeof(AKAAInstance);
                    case TemplateTag.AKBA:
                        return typeof(AKBAInstance);
                    case TemplateTag.AKBP:
                        return typeof(AKBPInstance);
                    case TemplateTag.AKDA:
                        return typeof(AKDAInstance);
                    case TemplateTag.AKEV:
                        return typeof(AKEVInstance);
                    case TemplateTag.AKOT:
                        return typeof(AKOTInstance);
                    case TemplateTag.AKVA:
                        return typeof(AKVAInstance);
                    case TemplateTag.BINA:
                        return typeof(BINAInstance);
                    case TemplateTag.CBPI:
                        return typeof(CBPIInstance);
                    case TemplateTag.CBPM:
                        return typeof(CBPMInstance);
                    case TemplateTag.CONS:
                        return typeof(CONSInstance);
                    case TemplateTag.CRSA:
                        return typeof(CRSAInstance);
                    case TemplateTag.DOOR:
                        return typeof(DOORInstance);
                    case TemplateTag.DPge:
                        return typeof(DPgeInstance);
                    case TemplateTag.ENVP:
                        return typeof(ENVPInstance);
                    case TemplateTag.FILM:
                        return typeof(FILMInstance);
                    case TemplateTag.HPge:
                        return typeof(HPgeInstance);
                    case TemplateTag.IDXA:
                        return typeof(IDXAInstance);
                    case TemplateTag.IGHH:
                        return typeof(IGHHInstance);
                    case TemplateTag.IGPA:
                        return typeof(IGPAInstance);
                    case TemplateTag.IGPG:
                        return typeof(IGPGInstance);
                    case TemplateTag.IGSA:
                        return typeof(IGSAInstance);
                    case TemplateTag.IGSt:
                        return typeof(IGStInstance);
                    case TemplateTag.IPge:
                        return typeof(IPgeInstance);
                    case TemplateTag.Impt:
                        return typeof(ImptInstance);
                    case TemplateTag.KeyI:
                        return typeof(KeyIInstance);
                    case TemplateTag.M3GA:
                        return typeof(M3GAInstance);
                    case TemplateTag.M3GM:
                        return typeof(M3GMInstance);
                    case TemplateTag.Mtrl:
                        return typeof(MtrlInstance);
                    case TemplateTag.OBAN:
                        return typeof(OBANInstance);
                    case TemplateTag.OBDC:
                        return typeof(OBDCInstance);
                    case TemplateTag.OBLS:
                        return typeof(OBLSInstance);
                    case TemplateTag.OBOA:
                        return typeof(OBOAInstance);
                    case TemplateTag.OFGA:
                        return typeof(OFGAInstance);
                    case TemplateTag.ONCC:
                        return typeof(ONCCInstance);
                    case TemplateTag.ONCP:
                        return typeof(ONCPInstance);
                    case TemplateTag.ONCV:
                        return typeof(ONCVInstance);
                    case TemplateTag.ONFA:
                        return typeof(ONFAInstance);
                    case TemplateTag.ONGS:
                        return typeof(ONGSInstance);
                    case TemplateTag.ONIA:
                        return typeof(ONIAInstance);
                    case TemplateTag.ONLD:
                        return typeof(ONLDInstance);
                    case TemplateTag.ONLV:
                        return typeof(ONLVInstance);
                    case TemplateTag.ONMA:
                        return typeof(ONMAInstance);
                    case TemplateTag.ONOA:
                        return typeof(ONOAInstance);
                    case TemplateTag.ONSA:
                        return typeof(ONSAInstance);
                    case TemplateTag.ONSK:
                        return typeof(ONSKInstance);
                    case TemplateTag.ONTA:
                        return typeof(ONTAInstance);
                    case TemplateTag.ONVL:
                        return typeof(ONVLInstance);
                    case TemplateTag.ONWC:
                        return typeof(ONWCInstance);
                    case TemplateTag.OPge:
                        return typeof(OPgeInstance);
                    case TemplateTag.OSBD:
                        return typeof(OSBDInstance);
                    case TemplateTag.OTIT:
                        return typeof(OTITInstance);
                    case TemplateTag.OTLF:
                        return typeof(OTLFInstance);
                    case TemplateTag.PLEA:
                        return typeof(PLEAInstance);
                    case TemplateTag.PNTA:
                        return typeof(PNTAInstance);
                    case TemplateTag.PSUI:
                        return typeof(PSUIInstance);
                    case TemplateTag.PSpL:
                        return typeof(PSpLInstance);
                    case TemplateTag.PSpc:
                        return typeof(PSpcInstance);
                    case TemplateTag.QTNA:
                        return typeof(QTNAInstance);
                    case TemplateTag.SNDD:
                        return typeof(SNDDInstance);
                    case TemplateTag.SUBT:
                        return typeof(SUBTInstance);
                    case TemplateTag.StNA:
                        return typeof(StNAInstance);
                    case TemplateTag.TRAC:
                        return typeof(TRACInstance);
                    case TemplateTag.TRAM:
                        return typeof(TRAMInstance);
                    case TemplateTag.TRAS:
                        return typeof(TRASInstance);
                    case TemplateTag.TRBS:
                        return typeof(TRBSInstance);
                    case TemplateTag.TRCM:
                        return typeof(TRCMInstance);
                    case TemplateTag.TRGA:
                        return typeof(TRGAInstance);
                    case TemplateTag.TRGE:
                        return typeof(TRGEInstance);
                    case TemplateTag.TRIA:
                        return typeof(TRIAInstance);
                    case TemplateTag.TRIG:
                        return typeof(TRIGInstance);
                    case TemplateTag.TRMA:
                        return typeof(TRMAInstance);
                    case TemplateTag.TRSC:
                        return typeof(TRSCInstance);
                    case TemplateTag.TRTA:
                        return typeof(TRTAInstance);
                    case TemplateTag.TSFF:
                        return typeof(TSFFInstance);
                    case TemplateTag.TSFL:
                        return typeof(TSFLInstance);
                    case TemplateTag.TSFT:
                        return typeof(TSFTInstance);
                    case TemplateTag.TSGA:
                        return typeof(TSGAInstance);
                    case TemplateTag.TStr:
                        return typeof(TStrInstance);
                    case TemplateTag.TURR:
                        return typeof(TURRInstance);
                    case TemplateTag.TXAN:
                        return typeof(TXANInstance);
                    case TemplateTag.TXCA:
                        return typeof(TXCAInstance);
                    case TemplateTag.TXMA:
                        return typeof(TXMAInstance);
                    case TemplateTag.TXMB:
                        return typeof(TXMBInstance);
                    case TemplateTag.TXMP:
                        return typeof(TXMPInstance);
                    case TemplateTag.TREX:
                        return typeof(TREXInstance);
                    case TemplateTag.TxtC:
                        return typeof(TxtCInstance);
                    case TemplateTag.VCRA:
                        return typeof(VCRAInstance);
                    case TemplateTag.WMCL:
                        return typeof(WMCLInstance);
                    case TemplateTag.WMDD:
                        return typeof(WMDDInstance);
                    case TemplateTag.WMMB:
                        return typeof(WMMBInstance);
                    case TemplateTag.WMM_:
                        return typeof(WMM_Instance);
                    case TemplateTag.WPge:
                        return typeof(WPgeInstance);
                    default:
                        // Unlike ReadInstance, an unlisted tag yields null instead of throwing, so
                        // callers must check the result before using it.
                        return null;
                }
            }
        }

        /// <summary>
        /// Three states: null means not yet computed; otherwise it holds the answer stored by
        /// HasChildrenCore.
        /// </summary>
        private bool? hasChildren;
        /// <summary>
        /// Reports whether the record class has a public property of an Instance-derived or
        /// ArrayInstance&lt;&gt;-related type. It is computed by reflection on first read and
        /// cached, since the answer for a given tag never changes.
        /// </summary>
        public bool HasChildren
        {
            get
            {
                // Only the first read pays for reflection; later reads return the stored value.
                if (hasChildren == null)
                    HasChildrenCore();
                return hasChildren.Value;
            }
        }
        /// <summary>
        /// Stores its answer in hasChildren instead of returning it, so HasChildren must call it
        /// before reading hasChildren.Value. It dereferences Type, which is non-null only for tags
        /// listed in the Type switch; for any other tag this throws NullReferenceException.
        /// </summary>
        private void HasChildrenCore()
        {
            // Starts as false, so a class with no matching property, or with no properties at all,
            // reports no children.
            hasChildren = false;
            // GetProperties with no arguments returns all public properties, instance and static,
            // including inherited ones.
            foreach (var p in this.Type.GetProperties())
            {
                // Counts a property when IsSubclassOf reports its type as derived from Instance or
                // from the generic definition ArrayInstance<>. IsSubclassOf excludes the type
                // itself, so a property typed exactly as Instance does not count.
                if (p.PropertyType.IsSubclassOf(typeof(Instance)) || p.PropertyType.IsSubclassOf(typeof(ArrayInstance<>)))
                {
                    hasChildren = true;
                    // One match settles the answer, so the loop stops at the first.
                    break;
                }
            }
        }
    }
}
