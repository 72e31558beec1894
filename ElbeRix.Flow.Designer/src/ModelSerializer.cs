/*
 * Converts the designer's canvas (steps, arrows, labels, annotations, swimlanes, phases and
 * translation phrases) to and from a Container record, and wraps script modules with
 * XmlSerializer. Serialization maps each live item by its runtime type to an element record (Item,
 * Arrow, Label or Annotation) and stores links between items as identities; the shared
 * ContainerSerializer then turns the Container into text. Deserialization reverses this in three
 * passes: it creates every object, then wires arrows to their end items by identity, then attaches
 * labels to their parents. For that reason, every referenced element must be in the same element
 * array. Header helpers fill in missing header fields, and a separate method collects the
 * connectors, roles and user or environment members that a workflow relies on.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using ElbeRix.Flow.Communication.DC;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.Canvas.Swimlanes;
using ElbeRix.Flow.Designer.Canvas.Swimlanes.Phases;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Controls.WorkflowModel;
using ElbeRix.Flow.Designer.Data;
using ElbeRix.Flow.Designer.ModelSerialization;
using ElbeRix.Flow.Designer.StepConfiguration;
using ElbeRix.Flow.Designer.Translations;
using ElbeRix.Flow.Engine;
using ElbeRix.Flow.Engine.Extensions;
using ElbeRix.Flow.Engine.Model.Variables;
using Engine.Scripting2.I18N;

namespace ElbeRix.Flow.Designer
{
    /// <summary>
    /// Stateless apart from one shared ContainerSerializer, so every method can be called on its
    /// own in any order, and a Container built by one method can be passed to another.
    /// </summary>
    internal static class ModelSerializer
    {
        /// <summary>
        /// Every Container-to-text and text-to-Container conversion in this class goes through this
        /// single instance, so the text produced by SerializeItems, SerializeCore and
        /// SerializeContainer is the same format that DeserializeContainer reads.
        /// </summary>
        private static readonly ContainerSerializer containerSerializer = new ContainerSerializer();

        /// <summary>
        /// Reports whatever the container serializer's CanDeserialize returns. Callers can use it
        /// to test a string before passing it to DeserializeItems, which would otherwise throw on
        /// foreign text.
        /// </summary>
        public static bool IsSerializedItemList(String data)
        {
            return containerSerializer.CanDeserialize(data);
        }

        /// <summary>
        /// Produces a container that holds only Elements, with Header, swimlanes and phases left
        /// unset, so the result describes a set of items and not a whole workflow. An item that is
        /// neither bounded nor an arrow makes GetSerializedItems throw ArgumentException.
        /// </summary>
        public static String SerializeItems(IEnumerable<CanvasItem> items)
        {
            IEnumerable<Base> serializedItems = GetSerializedItems(items);
            Container container = new Container
                                      {
                                          Elements = serializedItems.ToArray()
                                      };

            String result = containerSerializer.Serialize(container);

            return result;
        }


        /// <summary>
        /// The StringWriter writes into the StringBuilder, so the builder's text is the complete
        /// XML of the Module after Serialize returns. DeserializeModule reads this format back.
        /// </summary>
        public static String SerializeModule(String source, String name)
        {
            var sb = new StringBuilder();
            var w = new StringWriter(sb);

            var x = new XmlSerializer(typeof(Module));
            x.Serialize(w, new Module { Name = name, Source = source });
            String result = sb.ToString();

            return result;
        }

        /// <summary>
        /// The canvas items are copied into a new list before serializing, so the sequence walked
        /// by GetSerializedItems is a fixed snapshot. The header is rebuilt from the editor by
        /// GetHeaderFromEditor, not taken as-is.
        /// </summary>
        public static String SerializeCanvas(WorkflowModelControl editor)
        {
            var header = GetHeaderFromEditor(editor);

            return SerializeCore(new List<CanvasItem>(editor.ObjectCanvas.Items), header,
                            editor.ObjectCanvas.SwimlaneContainer.Swimlanes,
                            editor.ObjectCanvas.SwimlanePhaseContainer.SwimlanesPhases);
        }

        /// <summary>
        /// Builds the text of a brand-new workflow. The header carries the given output type, input
        /// and properties, start parameters derived from the predefined input, SQLite tables
        /// switched on, no languages and an empty phrase list. The canvas holds only one initial
        /// step and no swimlanes or phases.
        /// </summary>
        public static String InitialWorkflowContent(SharedWorkflowOutputType workflowOutputType, SharedPredefinedWorkflowInput predefinedWorkflowInput, WorkflowProperties properties)
        {
            var startParameters = new SerializableWorkflowVariableCollection(predefinedWorkflowInput.StartParametersCollection());
            var header = new WorkflowHeader
            {
                WorkflowOutputType = workflowOutputType,
                PredefinedWorkflowInput = predefinedWorkflowInput,
                PredefinedStartParameters = startParameters,
                Properties = properties,
                UseSQLiteTables = true,
                LanguageCodes = Array.Empty<string>(),
                Phrases = new List<SerializedPhrase>()
            };
            // The single starting step is 48 by 48 with its center at the origin, and it gets a
            // fresh, empty InitialStepConfiguration as its Tag, which SerializeBoundedItem stores
            // as the element's Tag.
            var initialItem = new InitialStepItem
            {
                Size = new SizeF(48f, 48f),
                Center = new PointF(0, 0),
                Tag = new InitialStepConfiguration()
            };
            var items = new[] { initialItem };
            return SerializeCore(items, header, Enumerable.Empty<Swimlane>(), Enumerable.Empty<SwimlanePhase>());
        }

        /// <summary>
        /// Shared end point of SerializeCanvas and InitialWorkflowContent. The swimlane and phase
        /// helpers return lazy Select queries, and the ToArray calls below are where they actually
        /// run.
        /// </summary>
        public static String SerializeCore(IEnumerable<CanvasItem> items, WorkflowHeader header, IEnumerable<Swimlane> swimlanes, IEnumerable<SwimlanePhase> phases)
        {
            IEnumerable<Base> serializedItems = GetSerializedItems(items);
            IEnumerable<SwimLineXml> serializedSwimlanes = GetSerializedSwimlanes(swimlanes);
            IEnumerable<SwimLanePhaseXml> serializedPhases = GetSerializedSwimlanePhases(phases);

            // Elements keeps the input order of the items. Deserialization does not depend on that
            // order, because links are resolved by identity in later passes.
            Container container = new Container
                                  {
                                      Elements = serializedItems.ToArray(),
                                      Header = header,
                                      SwimLineXmls = serializedSwimlanes.ToArray(),
                                      SwimLanePhaseXmls = serializedPhases.ToArray(),
                                  };

            String result = containerSerializer.Serialize(container);

            return result;
        }

        /// <summary>
        /// Builds the same Container as SerializeCanvas but returns the object instead of text, so
        /// a caller can inspect or change it and then pass it to SerializeContainer.
        /// </summary>
        public static Container GetContainer(WorkflowModelControl editor)
        {
            WorkflowHeader header = GetHeaderFromEditor(editor);

            IEnumerable<Base> serializedItems = GetSerializedItems(editor.ObjectCanvas.Items);
            IEnumerable<SwimLineXml> serializedSwimlanes = GetSerializedSwimlanes(editor.ObjectCanvas.SwimlaneContainer.Swimlanes);
            IEnumerable<SwimLanePhaseXml> serializedPhases = GetSerializedSwimlanePhases(editor.ObjectCanvas.SwimlanePhaseContainer.SwimlanesPhases);

            Container container = new Container
                                  {
                                      Elements = serializedItems.ToArray(),
                                      Header = header,
                                      SwimLineXmls = serializedSwimlanes.ToArray(),
                                      SwimLanePhaseXmls = serializedPhases.ToArray(),
                                  };

            return container;
        }

        /// <summary>
        /// Collects what a server needs before it can run this workflow. Connectors are the
        /// distinct connector instance names of configured machine tasks, taken from
        /// AllCanvasItems. Roles come from all swimlanes and keep only the text before the first
        /// '/'; for example, "Sales/Manager" and "Sales/Clerk" both yield "Sales". Roles are not
        /// deduplicated. Connectors and roles stay lazy queries until the returned object
        /// enumerates them.
        /// </summary>
        public static SharedFlowServerVersionPrerequisites GatherFirstLevelPrerequisites(WorkflowModelControl workflowModelControl)
        {
            var items = workflowModelControl.AllCanvasItems;
            var swimlanes = workflowModelControl.ObjectCanvas.SwimlaneContainer.Swimlanes;

            var connectors =
                items.OfType<MachineTaskItem>()
                    .Where(m => m.Configuration != null)
                    .Select(m => m.Configuration.ConnectorInstanceName)
                    .Distinct();

            // Null role lists and empty role strings are skipped before splitting. A role with no
            // '/' is kept whole, because Split then returns the entire string as its first part.
            var roles =
                swimlanes
                    .Where(l => l.Roles != null)
                    .SelectMany(l => l.Roles)
                    .Where(r => !String.IsNullOrEmpty(r))
                    .Select(r => r.Split('/').First());


            // Holds member names of the "user" and "environment" record variables that the last
            // analysis counted as referenced. It stays empty when no problems report exists yet,
            // so the result is only as current as the last analysis run.
            var userVars = new List<String>();

            if (workflowModelControl.LastProblemsReport != null)
            {
                var globals = workflowModelControl.LastProblemsReport.UnderlyingAnalysis.Globals;

                if (globals.ContainsRecordVariable("user"))
                {
                    foreach (var p in globals.GetRecordVariable("user").Members)
                    {
                        // Only members with a reference count above zero are listed. Members that
                        // are declared but unused add nothing to the prerequisites.
                        if (p.Value.ReferenceCount > 0)
                        {
                            userVars.Add(p.Key);
                        }
                    }
                }
                // Entries from "environment" go into the same list as those from "user", keyed
                // only by member name. A name present in both records therefore appears twice.
                if (globals.ContainsRecordVariable("environment"))
                {
                    foreach (var p in globals.GetRecordVariable("environment").Members)
                    {
                        if (p.Value.ReferenceCount > 0)
                        {
                            userVars.Add(p.Key);
                        }
                    }
                }
            }



            return new SharedFlowServerVersionPrerequisites(connectors, userVars, roles);
        }

        /// <summary>
        /// Normalizes the container's header in place and returns that same object, so the
        /// container and the caller share it. A missing header is created. An empty version id gets
        /// a new Guid, and an empty Id gets the text of a new Guid. Missing output variables are
        /// built from OutputVariableNames, or from an empty list when those are null as well. The
        /// default language falls back to "en" and the language codes to an empty array.
        /// </summary>
        public static WorkflowHeader GetHeaderFromContainer(Container container)
        {
            if (container.Header == null)
            {
                container.Header = new WorkflowHeader();
            }

            if (container.Header.VersionId == Guid.Empty)
            {
                container.Header.VersionId = Guid.NewGuid();
            }

            if (String.IsNullOrEmpty(container.Header.Id))
            {
                container.Header.Id = Guid.NewGuid()
                                          .ToString();
            }

            if (container.Header.OutputVariableCollection == null)
            {
                // The names are wrapped first in a WorkflowVariableCollection and then in its
                // serializable form. With no names at all, the result is an empty collection, not
                // null.
                container.Header.OutputVariableCollection =
                    new SerializableWorkflowVariableCollection(new
                                                                   WorkflowVariableCollection(container.Header.
                                                                         OutputVariableNames ??
                                                                         new List<String>(Array.Empty<String>())));
            }

            // GetHeaderFromEditor always writes an empty DefaultLanguageCode, so a header saved
            // from the editor gets "en" here when it is read back.
            if (String.IsNullOrEmpty(container.Header.DefaultLanguageCode))
            {
                container.Header.DefaultLanguageCode = "en";
            }

            if (container.Header.LanguageCodes == null)
            {
                container.Header.LanguageCodes = Array.Empty<String>();
            }

            // This step must stay after the LanguageCodes fallback, because the new properties are
            // built from the language codes, which by this point can no longer be null.
            if (container.Header.Properties == null)
            {
                container.Header.Properties = new WorkflowProperties(container.Header.LanguageCodes);
            }

            return container.Header;
        }

        /// <summary>
        /// Creates a new header whose fields are taken from the editor's current header. Start
        /// parameters are reset to an empty collection, and the default language is set to an empty
        /// string, which GetHeaderFromContainer later turns into "en". Languages and phrases come
        /// from the editor's translation container, so translations travel inside the header, and
        /// ReadPhrases reads them back.
        /// </summary>
        public static WorkflowHeader GetHeaderFromEditor(WorkflowModelControl editor)
        {
            var header = new WorkflowHeader
            {
                Id = editor.WorkflowHeader.Id,
                VersionId = editor.WorkflowHeader.VersionId,
                Properties = editor.WorkflowHeader.Properties,

                WorkflowOutputType = editor.WorkflowHeader.WorkflowOutputType,
                PredefinedStartParameters = editor.WorkflowHeader.PredefinedStartParameters,
                OutputVariableCollection = editor.WorkflowHeader.OutputVariableCollection,
                OutputVariableNames = editor.WorkflowHeader.OutputVariableNames,
                PublicVariables = editor.WorkflowHeader.PublicVariables,
                PredefinedWorkflowInput = editor.WorkflowHeader.PredefinedWorkflowInput,
                UseSQLiteTables = editor.WorkflowHeader.UseSQLiteTables,

                StartParameters = new SerializableWorkflowVariableCollection(),
                DefaultLanguageCode = "",
                LanguageCodes = editor.TranslationContainer.Languages.ToArray(),
                Phrases = editor.TranslationContainer.Phrasebook.Phrases.Values
                         .Select(ToSerializedPhrase)
                         .ToList()
            };

            return header;
        }

        /// <summary>
        /// Rebuilds the whole phrasebook from serialized phrases and replaces the existing one
        /// through SetPhrasebook, so phrases missing from the input are gone afterwards.
        /// Dictionary.Add throws ArgumentException on a repeated phrase key, or on a repeated
        /// language within one phrase. Each phrase is created with an empty string as its second
        /// constructor argument.
        /// </summary>
        public static void ReadPhrases(IEnumerable<SerializedPhrase> serializedPhrases, TranslationContainer phrasebook)
        {
            var phrases = new Dictionary<string, Phrase>();
            foreach (var s in serializedPhrases)
            {
                var transalations = new Dictionary<string, string>();
                // Each translation becomes one language-to-text entry. For example, Lang "de" with
                // Value "Hallo" maps "de" to "Hallo" in the phrase's dictionary.
                foreach (var t in s.Translations)
                {
                    transalations.Add(t.Lang, t.Value);
                }

                phrases.Add(s.Key, new Phrase(s.Key, "", transalations));
            }

            phrasebook.SetPhrasebook(new Phrasebook(phrases));
        }

        /// <summary>
        /// Inverse of the mapping in ReadPhrases. The phrase name becomes the key, and each
        /// language-and-text pair in Message becomes one SerializedTranslation.
        /// </summary>
        private static SerializedPhrase ToSerializedPhrase(Phrase p)
        {
            return new SerializedPhrase{Key = p.Name, Translations = p.Message.Select(a => new SerializedTranslation{Lang = a.Key, Value = a.Value}).ToArray()};
        }

        /// <summary>
        /// Checks BoundedItem first and then ArrowItem; any other CanvasItem subtype stops the
        /// whole serialization with ArgumentException. The output keeps the order of the input, one
        /// element per item, and subworkflow children are nested inside their parent element rather
        /// than listed here.
        /// </summary>
        private static IEnumerable<Base> GetSerializedItems(IEnumerable<CanvasItem> items)
        {
            var result = new List<Base>();
            foreach (var item in items)
            {
                if (item is BoundedItem)
                {
                    result.Add(SerializeBoundedItem((BoundedItem) item));
                }
                else
                {
                    if (item is ArrowItem)
                    {
                        result.Add(SerializeArrowItem((ArrowItem) item));
                    }
                    else
                    {
                        throw new ArgumentException("Unknown item type.");
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// The lookup uses the exact runtime type, so an arrow class missing from this table makes
        /// the indexer throw KeyNotFoundException. Only the inner joint points are stored; the two
        /// end points are rebuilt as placeholders by DeserializeItems.
        /// </summary>
        private static Arrow SerializeArrowItem(ArrowItem item)
        {
            var dt = new Dictionary<Type, ArrowType>
            {
                { typeof(DataArrow), ArrowType.Data },
                { typeof(SequenceArrow), ArrowType.Sequence },
                { typeof(AssociationArrow), ArrowType.Association },
                { typeof(BezierSequenceArrow), ArrowType.BezierSequence },
            };



            // An arrow without a sink or target item stores a null id for that end, which the
            // second pass of DeserializeItems resolves back to a null item. The swimlane switch
            // setting is written only for arrows that are SequenceArrow instances and is null for
            // all others.
            var element = new Arrow
                          {
                              Id = item.Identity,
                              Type = dt[item.GetType()],
                              SinkItemId = item.SinkItem?.Identity,
                              TargetItemId = item.TargetItem?.Identity,
                              Joints = item.JointPoints.ToArray(),
                              Text = item.Text,
                              Tag = item.Tag,
                              SwimlaneSwitchConfig = (item as SequenceArrow)?.SwimlaneSwitchConfigOrNull,
                              Attachments = SerializeAttachments(item.Attachments).ToArray()
                          };

            return element;
        }

        /// <summary>
        /// Attachments whose exact type is not in the table are dropped without error. Positioning
        /// is translated between the designer enum and the serialized enum, and a value other than
        /// Default or Absolute throws KeyNotFoundException.
        /// </summary>
        private static IEnumerable<ArrowAttachment> SerializeAttachments(IEnumerable<ArrowAttachmentItem> attachments)
        {
            var result = new List<ArrowAttachment>();

            var dt = new Dictionary<Type, ArrowAttachmentType>
            {
                { typeof(NamedRouteAttachment), ArrowAttachmentType.NamedRouteAttachment },
            };
            var dp = new Dictionary<ArrowAttachmentItem.AttachmentPositioning, ArrowAttachment.AttachmentPositioning>
            {
                { ArrowAttachmentItem.AttachmentPositioning.Default, ArrowAttachment.AttachmentPositioning.Default },
                { ArrowAttachmentItem.AttachmentPositioning.Absolute, ArrowAttachment.AttachmentPositioning.Absolute },
            };

            foreach (var attachment in attachments)
            {
                if (dt.ContainsKey(attachment.GetType()))
                {
                    var newItem = new ArrowAttachment { AttachmentType = dt[attachment.GetType()], Positioning = dp[attachment.Positioning], Position = attachment.Position };
                    result.Add(newItem);
                }
            }

            return result;
        }

        /// <summary>
        /// Labels and annotations get their own element records and return early. Every other
        /// bounded item becomes an Item whose Type is looked up by exact runtime type; an unlisted
        /// type throws KeyNotFoundException. A label must have a parent item, because its identity
        /// is read unconditionally.
        /// </summary>
        private static Base SerializeBoundedItem(BoundedItem item)
        {
            if (item is TextLabelItem label)
            {
                var labelElement = new Label
                {
                    Id = label.Identity,
                    Location = label.Location,
                    Size = label.Size,
                    Text = label.Text,
                    ParentItemId = label.ParentItem.Identity
                };

                return labelElement;
            }

            if (item is AnnotationItem annotation)
            {
                var annotationElement = new Annotation
                {
                    Id = annotation.Identity,
                    Location = annotation.Location,
                    Size = annotation.Size,
                    Text = annotation.Text
                };

                return annotationElement;
            }

            // The table must stay in step with the switch in DeserializeItems. Note that
            // TerminateTaskItem is stored as ItemType.EndItem and is rebuilt from that value.
            var dt = new Dictionary<Type, ItemType>
            {
                { typeof(AssertTaskItem), ItemType.AssertTaskItem },
                { typeof(EventItem), ItemType.EventItem },
                { typeof(RestCallItem), ItemType.RestCallItem },
                { typeof(DecisionTaskItem), ItemType.DecisionTaskItem },
                { typeof(InitialStepItem), ItemType.InitialStepItem },
                { typeof(AssignmentItem), ItemType.AssignmentItem },
                { typeof(MachineTaskItem), ItemType.MachineTaskItem },
                { typeof(UserTaskItem), ItemType.UserTaskItem },
                { typeof(LogPointItem), ItemType.LogPointItem },
                { typeof(ModuleItem), ItemType.ModuleItem },
                { typeof(TableItem), ItemType.TableItem },
                { typeof(TagItem), ItemType.TagItem },
                { typeof(VoiceTaskItem), ItemType.VoiceTaskItem },
                { typeof(TerminateTaskItem), ItemType.EndItem },
                { typeof(SubworkflowItem), ItemType.SubworkflowItem },
                { typeof(CheckpointItem), ItemType.CheckpointItem },
                { typeof(SplitTaskItem), ItemType.SplitTaskItem },
                { typeof(JoinTaskItem), ItemType.JoinTaskItem },
                { typeof(IncludedWorkflowItem), ItemType.IncludedWorkflowItem },
                { typeof(SuitcaseItem), ItemType.SuitcaseItem },
                { typeof(ScriptTaskItem), ItemType.ScriptTaskItem },
                { typeof(LinkedworkflowItem), ItemType.LinkedworkflowItem },
            };

            var element = new Item
                          {
                              Id = item.Identity,
                              Location = item.Location,
                              Size = item.Size,
                              Tag = item.Tag,
                              Type = dt[item.GetType()],
                          };

            // A color of None is not written, which leaves the element's color unset so
            // deserialization keeps the item's default. Writing the key also marks the live canvas
            // item as having a serialized key, so serializing has a side effect on the editor's
            // items.
            if (item is ImageItem imageItem)
            {
                if (imageItem.ItemColor != ImageItem.ImageItemColor.None)
                {
                    element.ItemColor = imageItem.ItemColor;
                }
                element.Key = imageItem.Key;
                imageItem.IsKeySerialized = true;
            }

            // Each connection is split by direction into lists of arrow identities. An item with
            // one incoming and two outgoing arrows yields one id and two ids respectively.
            if (item is ConnectableItem ci)
            {
                element.IncomingConnectorIds =
                    ci.Connections.Where(c => !c.IsOutgoing).Select(c => c.Arrow.Identity).ToArray();

                element.OutgoingConnectorIds =
                    ci.Connections.Where(c => c.IsOutgoing).Select(c => c.Arrow.Identity).ToArray();
            }

            // Children of a subworkflow are serialized recursively into SubItems with the same
            // rules, so an unknown child type fails the whole call.
            if (item is SubworkflowItem si && si.Configuration.Items != null)
            {
                element.SubItems = GetSerializedItems(si.Configuration.Items).ToArray();
            }

            return element;
        }

        /// <summary>
        /// Returns a lazy query, evaluated when the caller calls ToArray. The color is stored as a
        /// packed ARGB integer, and the lane kind as its short class name, which
        /// DeserializeSwimlanes compares against TopSwimlane, MiddleSwimlane and BottomSwimlane.
        /// </summary>
        private static IEnumerable<SwimLineXml> GetSerializedSwimlanes(IEnumerable<Swimlane> swimlanes)
        {
            return swimlanes.Select(s => new SwimLineXml
            {
                ColorArgb = s.BackColor.ToArgb(),
                StartY = s.StartY,
                EndY = s.EndY,
                TypeName = s.GetType().Name,
                Name = s.Name,
                Roles = s.Roles,
                SwimlaneMode = (Int32)s.SwimlaneMode,
                RunSeedsOffline = s.RunSeedsOffline
            });
        }

        /// <summary>
        /// Lazy like the swimlane version. The short class name is what DeserializeSwimLanePhases
        /// uses to choose the phase class when reading back.
        /// </summary>
        private static IEnumerable<SwimLanePhaseXml> GetSerializedSwimlanePhases(IEnumerable<SwimlanePhase> phases)
        {
            return phases.Select(p => new SwimLanePhaseXml
                                      {
                                          StartX = p.StartX,
                                          EndX = p.EndX,
                                          TypeName = p.GetType().Name,
                                          Name = p.Name
                                      });
        }

        /// <summary>
        /// Serializes a container exactly as given, without normalizing its header. Call
        /// GetHeaderFromContainer first if defaults are needed.
        /// </summary>
        public static String SerializeContainer(Container container)
        {
            return containerSerializer.Serialize(container);
        }

        /// <summary>
        /// Any failure, including null input, malformed XML or a different root element, is caught
        /// and yields an empty module named "Module1" instead of an exception.
        /// </summary>
        public static Module DeserializeModule(String data)
        {
            try
            {
                data = data.Replace("&#x1D;", "\\u001d");
                var x = new XmlSerializer(typeof(Module));
                var module = (Module)x.Deserialize(new StringReader(data));
                return module;
            }
            catch
            {
                return new Module {Source = "", Name = "Module1"};
            }
        }

        public static Container DeserializeContainer(String data)
        {
            return containerSerializer.Deserialize(data);
        }

        /// <summary>
        /// Convenience overload that parses the text and then rebuilds only its elements; the
        /// header, swimlanes and phases in the text are ignored.
        /// </summary>
        public static IEnumerable<CanvasItem> DeserializeItems(String data)
        {
            var container = DeserializeContainer(data);
            return DeserializeItems(container.Elements);
        }

        public static IEnumerable<CanvasItem> DeserializeItems(Container container)
        {
            return DeserializeItems(container.Elements);
        }

        /// <summary>
        /// Rebuilds canvas items in three passes over the same element array. Links are set by
        /// identity only after every object exists, so arrows and labels may appear before the
        /// items they reference. Subworkflow children are rebuilt by a recursive call on their own
        /// array, so links inside a subworkflow resolve only among its own children. The result is
        /// a new List of the created items.
        /// </summary>
        public static IEnumerable<CanvasItem> DeserializeItems(Base[] elements)
        {
            var items = new List<CanvasItem>();

            // STEP 1: Create all child elements and connections of bounded items.

            foreach (var element in elements)
            {
                // Connection/Arrow item?
                if (element is Arrow a)
                {
                    // Only SequenceArrow restores the swimlane switch setting and attachments; the
                    // other arrow kinds keep just identity, points, text and tag.
                    ArrowItem item;

                    switch (a.Type)
                    {
                        case ArrowType.Sequence:
                            {
                                var sequenceArrow = new SequenceArrow
                                {
                                    Identity = a.Id,
                                    SwimlaneSwitchConfigOrNull = a.SwimlaneSwitchConfig
                                };
                                item = sequenceArrow;

                                // A null attachment array means there is nothing to restore. Each
                                // attachment is created already bound to this new arrow.
                                if (a.Attachments != null)
                                {
                                    foreach (var attachment in DeserializeArrowAttachments(item as SequenceArrow, a.Attachments))
                                    {
                                        sequenceArrow.Attachments.Add(attachment);
                                    }
                                }
                            }
                            break;

                        case ArrowType.Data:
                            item = new DataArrow { Identity = a.Id };
                            break;

                        case ArrowType.Association:
                            item = new AssociationArrow { Identity = a.Id };
                            break;

                        case ArrowType.BezierSequence:
                            item = new BezierSequenceArrow { Identity = a.Id };
                            break;

                        default:
                            throw new InvalidOperationException($"Unknown arrow type: {a.Type}");
                    }

                    // The first point and the last point of the Arrow are placeholders for the attached items corners.
                    // They will be overwritten by the attached item location. So it doesn't matter what the placeholder point is.
                    item.Points.Add(new PointF(0, 0));
                    // The stored joints go between the two placeholders. For example, two saved
                    // joints give a point list of four entries, with the first and last
                    // overwritten once the arrow is attached to its items.
                    item.Points.AddRange(a.Joints);
                    item.Points.Add(new PointF(0, 0));

                    // Text and Tag are restored for every arrow kind. Sink and target are left
                    // unset until the second pass.
                    item.Text = a.Text;
                    item.Tag = a.Tag;

                    items.Add(item);
                    continue;
                }

                // Label item?
                var label = element as Label;

                if (label != null)
                {
                    // The parent item is not known yet at this point; the third pass sets it once
                    // all items exist.
                    var item = new TextLabelItem { Identity = label.Id, Location = label.Location, Size = label.Size, Text = label.Text };

                    items.Add(item);
                    continue;
                }

                // Annotation item?
                var annotation = element as Annotation;

                if (annotation != null)
                {
                    // Location and size go through the constructor, and SetMinSize is called only
                    // after Text is assigned.
                    var item = new AnnotationItem(annotation.Location, annotation.Size)
                    {
                        Identity = annotation.Id,
                        Text = annotation.Text
                    };
                    item.SetMinSize();
                    items.Add(item);
                    continue;
                }

                // Bounded item.

                var boundedItem = element as Item;

                if (boundedItem != null)
                {
                    // Stays null when the stored Type has no case below, which turns into the
                    // exception that follows instead of a null item in the result.
                    BoundedItem item = null;

                    switch (boundedItem.Type)
                    {
                        case ItemType.AssertTaskItem:
                            item = new AssertTaskItem();
                            break;

                        case ItemType.CheckpointItem:
                            item = new CheckpointItem();
                            break;

                        case ItemType.DecisionTaskItem:
                            item = new DecisionTaskItem();
                            break;

                        case ItemType.InitialStepItem:
                            item = new InitialStepItem();
                            break;

                        case ItemType.AssignmentItem:
                            item = new AssignmentItem();
                            break;

                        case ItemType.MachineTaskItem:
                            item = new MachineTaskItem();
                            break;

                        case ItemType.UserTaskItem:
                            item = new UserTaskItem();
                            break;

                        case ItemType.ScriptTaskItem:
                            item = new ScriptTaskItem();
                            break;

                        case ItemType.LogPointItem:
                            item = new LogPointItem();
                            break;

                        case ItemType.ModuleItem:
                            item = new ModuleItem();
                            break;

                        case ItemType.TagItem:
                            item = new TagItem();
                            break;

                        case ItemType.VoiceTaskItem:
                            item = new VoiceTaskItem();
                            break;

                        case ItemType.EventItem:
                            item = new EventItem();
                            break;

                        case ItemType.RestCallItem:
                            item = new RestCallItem();
                            break;

                        case ItemType.TableItem:
                            item = new TableItem();
                            break;

                        case ItemType.EndItem:
                            item = new TerminateTaskItem();
                            break;

                        case ItemType.SplitTaskItem:
                            item = new SplitTaskItem();
                            break;

                        case ItemType.JoinTaskItem:
                            item = new JoinTaskItem();
                            break;

                        case ItemType.SubworkflowItem:
                            item = new SubworkflowItem();
                            break;

                        case ItemType.IncludedWorkflowItem:
                            item = new IncludedWorkflowItem();
                            break;

                        case ItemType.SuitcaseItem:
                            item = new SuitcaseItem();
                            break;

                        case ItemType.LinkedworkflowItem:
                            item = new LinkedworkflowItem();
                            break;
                    }

                    if (item == null)
                    {
                        throw new InvalidOperationException($"Unable to deserialize unknown type: {boundedItem.Type}");
                    }

                    // Only location, identity and tag are restored for the general item; its
                    // configuration travels entirely in Tag.
                    item.Location = boundedItem.Location;
                    item.Identity = boundedItem.Id;
                    item.Tag = boundedItem.Tag;

                    if (item is ImageItem imageItem)
                    {
                        // A missing color keeps the item's own default, mirroring the way None is
                        // left unwritten when serializing.
                        if (boundedItem.ItemColor.HasValue)
                        {
                            imageItem.ItemColor = boundedItem.ItemColor.Value;
                        }
                        // An empty key means none was saved. The item then gets a new Guid and is
                        // marked as not yet serialized, so a later save writes the new key. A
                        // saved key is kept and the item is marked as serialized.
                        imageItem.IsKeySerialized = boundedItem.Key != Guid.Empty;
                        imageItem.Key = boundedItem.Key != Guid.Empty ? boundedItem.Key : Guid.NewGuid();
                    }

                    if (item is SubworkflowItem si && boundedItem.SubItems != null)
                    {
                        // The recursive call runs all three passes on the children alone before
                        // they are stored in the subworkflow's configuration.
                        si.Configuration.Items = DeserializeItems(boundedItem.SubItems).ToList();
                    }

                    items.Add(item);
                    continue;
                }

                // Not supported element type...

                throw new NotImplementedException("Unknown element type in serialized data.");
            }

            // STEP 2: Resolve connections between machine tasks and arrows.
            foreach (var element in elements.Where(e => e is Arrow).Cast<Arrow>())
            {
                ArrowItem item;

                switch (element.Type)
                {
                    case ArrowType.Sequence:
                        // Finds the arrow object created in the first pass for the same Id. If an
                        // earlier item shares that identity, First returns it and the cast throws
                        // InvalidCastException.
                        item = (SequenceArrow) items.First(i => i.Identity == element.Id);
                        break;

                    case ArrowType.Data:
                        item = (DataArrow) items.First(i => i.Identity == element.Id);
                        break;

                    case ArrowType.Association:
                        item = (AssociationArrow) items.First(i => i.Identity == element.Id);
                        break;

                    case ArrowType.BezierSequence:
                            item = (BezierSequenceArrow) items.First(i => i.Identity == element.Id);
                            break;
                    default:

                        throw new Exception("Unknown arrow type: " + element.Type);
                }

                // FirstOrDefault yields null when the id is null or matches nothing, leaving that
                // arrow end unattached. A match that is not a ConnectableItem makes the cast
                // throw.
                var sinkItem = (ConnectableItem) items.FirstOrDefault(i => i.Identity == element.SinkItemId);
                var targetItem = (ConnectableItem) items.FirstOrDefault(i => i.Identity == element.TargetItemId);

                item.SinkItem = sinkItem;
                item.TargetItem = targetItem;
            }

            // STEP 3: Resolve dependencies between labels and parent items.
            foreach (var element in elements.Where(e => e is Label).Cast<Label>())
            {
                // Unlike the arrow ends, the parent is found with First, so a label whose parent
                // id matches no rebuilt item throws InvalidOperationException.
                var label = (TextLabelItem) items.First(i => i.Identity == element.Id);
                var parentItem = items.First(i => i.Identity == element.ParentItemId);

                label.ParentItem = parentItem;
            }

            return items;
        }

        /// <summary>
        /// The settings icon is loaded once and shared by every rebuilt lane's button. The saved
        /// integer mode is turned back into a SwimlaneMode by parsing its decimal text, for example
        /// 2 becomes the enum value 2. A top lane uses only EndY, a bottom lane only StartY and a
        /// middle lane both.
        /// </summary>
        public static List<Swimlane> DeserializeSwimlanes(Container container)
        {
            var result = new List<Swimlane>();
            var settingBig = new MultiScaleImage("icon-lane-settings-light", 16);
            var configIcon = settingBig.BaseSizeImage;
            foreach (var xml in container.SwimLineXmls)
            {
                var swimlaneMode = (SwimlaneMode)Enum.Parse(typeof(SwimlaneMode), xml.SwimlaneMode.ToString());

                if (xml.TypeName == typeof(TopSwimlane).Name)
                {
                    result.Add(new TopSwimlane(xml.EndY, new SwimlaneButton{ConfigIcon = configIcon}, Color.FromArgb(xml.ColorArgb), swimlaneMode) {Name = xml.Name, Roles = xml.Roles, RunSeedsOffline = xml.RunSeedsOffline});
                }
                else
                {
                    if (xml.TypeName == typeof(MiddleSwimlane).Name)
                    {
                        result.Add(new MiddleSwimlane(xml.StartY, xml.EndY, new SwimlaneButton{ConfigIcon = configIcon}, Color.FromArgb(xml.ColorArgb), swimlaneMode)
                                   {
                                       Name = xml.Name,
                                       Roles = xml.Roles,
                                       RunSeedsOffline = xml.RunSeedsOffline
                                   });
                    }
                    else
                    {
                        if (xml.TypeName == typeof(BottomSwimlane).Name)
                        {
                            result.Add(new BottomSwimlane(xml.StartY, new SwimlaneButton{ConfigIcon = configIcon}, Color.FromArgb(xml.ColorArgb), swimlaneMode) {Name = xml.Name, Roles = xml.Roles, RunSeedsOffline = xml.RunSeedsOffline});
                        }
                        else
                        {
                            // Any type name other than the three lane classes stops the whole
                            // load.
                            throw new NotSupportedException("Not supported type of swimLine: " + xml.TypeName);
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// A container with no phase array gives an empty list. A left phase uses only EndX, a
        /// right phase only StartX and a middle phase both. Any other type name throws
        /// NotSupportedException.
        /// </summary>
        public static List<SwimlanePhase> DeserializeSwimLanePhases(Container container)
        {
            var result = new List<SwimlanePhase>();
            if (container.SwimLanePhaseXmls == null)
            {
                return result;
            }

            foreach (var xml in container.SwimLanePhaseXmls)
            {
                if (xml.TypeName == typeof(LeftSwimlanePhase).Name)
                {
                    result.Add(new LeftSwimlanePhase(xml.EndX) { Name = xml.Name });
                }
                else if (xml.TypeName == typeof(MidleSwimlanePhase).Name)
                {
                    result.Add(new MidleSwimlanePhase(xml.StartX, xml.EndX) { Name = xml.Name });
                }
                else if (xml.TypeName == typeof(RightSwimlanePhase).Name)
                {
                    result.Add(new RightSwimlanePhase(xml.StartX) { Name = xml.Name });
                }
                else
                {
                    throw new NotSupportedException("Not supported type of swimLine: " + xml.TypeName);
                }
            }

            return result;
        }

        /// <summary>
        /// Only named-route attachments are rebuilt, each one bound to the given arrow; other
        /// attachment types are skipped without error. A positioning value outside Default and
        /// Absolute throws KeyNotFoundException.
        /// </summary>
        public static IEnumerable<ArrowAttachmentItem> DeserializeArrowAttachments(SequenceArrow arrow, IEnumerable<ArrowAttachment> attachments)
        {
            var result = new List<ArrowAttachmentItem>();

            var dp = new Dictionary<ArrowAttachment.AttachmentPositioning, ArrowAttachmentItem.AttachmentPositioning>
            {
                { ArrowAttachment.AttachmentPositioning.Default, ArrowAttachmentItem.AttachmentPositioning.Default },
                { ArrowAttachment.AttachmentPositioning.Absolute, ArrowAttachmentItem.AttachmentPositioning.Absolute },
            };

            foreach (var attachment in attachments)
            {
                if (attachment.AttachmentType == ArrowAttachmentType.NamedRouteAttachment)
                {
                    result.Add(new NamedRouteAttachment(arrow) { Positioning = dp[attachment.Positioning], Position = attachment.Position });
                    continue;
                }
            }

            return result;
        }
    }
}
