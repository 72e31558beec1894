/*
 * Configures a designer step that makes an HTTP call. RestCallConfiguration checks the step's
 * settings, turns them into generated script text and describes the record the step outputs.
 * InferenceCompletenessVisitor separately walks a type to tell whether it is fully known.
 * FindProblems reports blockers for the target name, URL template, headers, request body and JSON
 * result type. ToScript writes a script that builds url and headers, optionally serializes a JSON
 * body, calls the HTTP function picked by ChooseFunction, and converts or deserializes the
 * response; GetScript and GetOutput build that script lazily and reuse it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Engine.Scripting2;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Typing;
using Engine.Scripting2.Typing.Types;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Cloud;
using ElbeRix.Flow.Designer.Scripting;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model.Variables;

namespace ElbeRix.Flow.Designer.StepConfiguration.Rest
{
    /// <summary>
    /// Walks a type and answers Incomplete when a Null or Void type is reached through record
    /// members, sequence elements or resolved references, and Complete otherwise; the Unit context
    /// carries nothing.
    /// </summary>
    internal class InferenceCompletenessVisitor : ITypeVisitor<Unit, InferenceResult>
    {
        /// <summary>
        /// Single shared instance; the private constructor prevents others, and the visitor keeps
        /// no state, so it can be reused freely.
        /// </summary>
        public static InferenceCompletenessVisitor Instance { get; } = new InferenceCompletenessVisitor();

        private InferenceCompletenessVisitor()
        {
        }

        /// <summary>
        /// Acts as a logical AND over the two results: only Complete with Complete gives Complete.
        /// </summary>
        private static InferenceResult Combine(InferenceResult a, InferenceResult b)
        {
            if (a != InferenceResult.Complete || b != InferenceResult.Complete)
            {
                return InferenceResult.Incomplete;
            }
            return InferenceResult.Complete;
        }

        public InferenceResult VisitAny(Unit context)
        {
            return InferenceResult.Complete;
        }

        public InferenceResult VisitBinary(Unit context)
        {
            return InferenceResult.Complete;
        }

        public InferenceResult VisitBoolean(Unit context)
        {
            return InferenceResult.Complete;
        }

        public InferenceResult VisitDate(Unit context)
        {
            return InferenceResult.Complete;
        }

        /// <summary>
        /// A type inferred only as null is treated as not yet known.
        /// </summary>
        public InferenceResult VisitNull(Unit context)
        {
            return InferenceResult.Incomplete;
        }

        /// <summary>
        /// The inner type is not visited, so a nullable wrapper counts as Complete even if its
        /// inner type would be Incomplete.
        /// </summary>
        public InferenceResult VisitNullable(Unit context, Tau inner, Nullness nullness)
        {
            return InferenceResult.Complete;
        }

        public InferenceResult VisitNumber(Unit context)
        {
            return InferenceResult.Complete;
        }

        /// <summary>
        /// Folds member results with Combine from a Complete seed: a record with no members is
        /// Complete, and { a: Text, b: Null } gives Complete then Incomplete, so Incomplete.
        /// </summary>
        public InferenceResult VisitRecord(Unit context, global::Engine.Scripting2.Typing.IComplexContents contents)
        {
            return contents.Members.Select((KeyValuePair<string, Tau> m) => m.Value.Accept(this, Unit.Instance)).Aggregate(InferenceResult.Complete, Combine);
        }

        /// <summary>
        /// A sequence is exactly as complete as its element type, e.g. a sequence of Null is
        /// Incomplete.
        /// </summary>
        public InferenceResult VisitSequence(Unit context, Tau elementType, bool isLazy)
        {
            return elementType.Accept(this, Unit.Instance);
        }

        public InferenceResult VisitText(Unit context)
        {
            return InferenceResult.Complete;
        }

        public InferenceResult VisitUnknown(Unit context)
        {
            return InferenceResult.Complete;
        }

        public InferenceResult VisitUnknownPrimitive(Unit context)
        {
            return InferenceResult.Complete;
        }

        public InferenceResult VisitVariable(Unit context, string name)
        {
            return InferenceResult.Complete;
        }

        /// <summary>
        /// Queryable types are not handled by this visitor and make the whole walk throw.
        /// </summary>
        public InferenceResult VisitQueryable(Unit context, Tau translator, Tau rowType)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Union cases are not inspected; every union counts as Complete.
        /// </summary>
        public InferenceResult VisitUnion(Unit context, IReadOnlyCollection<Tau> cases, Maybe<Tau> caseJoin)
        {
            return InferenceResult.Complete;
        }

        /// <summary>
        /// Void is treated like Null: no usable type was inferred.
        /// </summary>
        public InferenceResult VisitVoid(Unit context)
        {
            return InferenceResult.Incomplete;
        }

        public InferenceResult VisitFunction(Unit context, IFunctionSignature signature)
        {
            return InferenceResult.Complete;
        }

        /// <summary>
        /// A reference that resolves is judged by its target type; one that cannot be resolved is
        /// counted as Complete rather than Incomplete.
        /// </summary>
        public InferenceResult VisitReference(Unit context, string name, Maybe<TypeNamespace> module, IReadOnlyList<Tau> arguments, IEnvironment<TypeConstructor> universe, IEnvironment<ITypeContainer> modules)
        {
            if (Tau.TraverseReference(name, module, arguments, universe, modules).TryGetValue(out var value))
            {
                return value.Accept(this, Unit.Instance);
            }
            return InferenceResult.Complete;
        }

        public InferenceResult VisitVariable(Unit context, string name, TypeVariableScope scope)
        {
            return InferenceResult.Complete;
        }

        public InferenceResult VisitTextLiteral(Unit context, string value)
        {
            return InferenceResult.Complete;
        }

        public InferenceResult VisitBooleanLiteral(Unit context, bool value)
        {
            return InferenceResult.Complete;
        }
    }
    /// <summary>
    /// Settings for a REST call step. Apart from the NonSerialized caches, it is serialized as a
    /// whole, and every cache below starts out null after deserialization and is rebuilt on demand.
    /// </summary>
    [Serializable]
    public class RestCallConfiguration : IStepConfiguration, IConnectorStepConfiguration
    {
        /// <summary>
        /// Type text placed verbatim after "type Response =" in the generated script when the
        /// response type is JSON.
        /// </summary>
        private string? _resultTypeExpression;

        /// <summary>
        /// Script built from these settings on first GetOutput or GetScript and reused afterwards;
        /// none of the setters in this class resets it.
        /// </summary>
        [NonSerialized]
        private ScriptTaskConfiguration? _scriptTaskConfig;

        private string? _bodyExpression;

        /// <summary>
        /// The last type check of the body expression. It is cleared by the BodyExpression setter.
        /// </summary>
        [NonSerialized]
        private ExpressionTypeResult? _cachedBodyExpressionTypeResult;

        /// <summary>
        /// Variable named "contents" derived from ResultTypeExpression; it is reset together with
        /// the next field by the ResultTypeExpression setter.
        /// </summary>
        [NonSerialized]
        private WorkflowVariable? _cachedResultVariable;

        /// <summary>
        /// Type-check result for ResultTypeExpression, whose errors FindProblems reports; it is
        /// filled only as a side effect of GetJsonResponseVariable.
        /// </summary>
        [NonSerialized]
        private ExpressionTypeResult? _cachedResultVariableTypeResult;

        public Guid? ConnectorId { get; set; }

        /// <summary>
        /// Text template parsed by FlowTextTemplate both for problem checks and for the generated
        /// url expression.
        /// </summary>
        public string UrlExpression { get; set; }

        /// <summary>
        /// Name under which the step's output record is assigned; an invalid name makes GetOutput
        /// return an empty collection.
        /// </summary>
        public string TargetVariableName { get; set; }

        public RestMethod Method { get; set; }

        public RestRequestBodyType BodyType { get; set; }

        /// <summary>
        /// Variable sent as the body when BodyType is JsonFromVariable or BinaryFromVariable; it is
        /// ignored for other body types.
        /// </summary>
        public DesignerVariableUsage? BodyVariable { get; set; }

        /// <summary>
        /// Expression whose value the generated script passes to JSON.Serialize when BodyType is
        /// JsonSerialized; it is inserted as raw text between the serialize call lines.
        /// </summary>
        public string? BodyExpression
        {
            get
            {
                return _bodyExpression;
            }
            set
            {
                _bodyExpression = value;
                _cachedBodyExpressionTypeResult = null;
            }
        }

        /// <summary>
        /// Setting a new type expression drops both cached results so that the next
        /// GetJsonResponseVariable call parses and checks the new text.
        /// </summary>
        public string? ResultTypeExpression
        {
            get
            {
                return _resultTypeExpression;
            }
            set
            {
                _resultTypeExpression = value;
                _cachedResultVariable = null;
                _cachedResultVariableTypeResult = null;
            }
        }

        public string ConnectorInstanceName { get; set; } = "";


        public string ConnectorTypeName { get; set; } = "Http.Rest";


        /// <summary>
        /// Only headers with Include set are validated and written into the script; excluded ones
        /// are kept but ignored.
        /// </summary>
        public List<RestCallHeader> Headers { get; set; } = new List<RestCallHeader>();


        /// <summary>
        /// When set, the script raises an error for any status outside 200 to 299 instead of
        /// returning a null contents value.
        /// </summary>
        public bool FailOnUnsuccessfulResponse { get; set; }

        public RestResponseType ResponseType { get; set; }

        /// <summary>
        /// Lazy iterator: the checks run only as the caller enumerates, and each check yields its
        /// problems independently, so one configuration can report several blockers at once.
        /// </summary>
        public IEnumerable<WorkflowProblem> FindProblems(ImageItem step, IVariableSpace variableSpace, ElbeRix.Flow.Connector.Designer.IConnectorProvider connectorProvider, IEnvironment<IModule<Symbol>> modules, IReadOnlyDictionary<Guid, Asset> components, HashSet<string> suitcaseVariableNames, bool isSubworkflow = false)
        {
            // The suitcase check below is reached only when the name is valid, so an invalid name
            // yields just one problem.
            if (!WorkflowVariable.IsValidVariableName(TargetVariableName, false))
            {
                yield return WorkflowProblem.Blocker("Assigned variable '" + TargetVariableName + "' has an invalid name", step);
            }
            else if (!string.IsNullOrEmpty(TargetVariableName) && suitcaseVariableNames.Contains(TargetVariableName))
            {
                yield return WorkflowProblem.Blocker("Assigning output variable to '" + TargetVariableName + "' is not allowed as it is set by a local data resource", step);
            }
            // An empty URL is reported once, and its template is not parsed; otherwise every
            // problem from parsing and checking the template is passed on.
            if (string.IsNullOrEmpty(UrlExpression))
            {
                yield return WorkflowProblem.Blocker("No URL expression configured.", step);
            }
            else
            {
                FlowTextTemplate template = FlowTextTemplate.Parse(UrlExpression);
                foreach (WorkflowProblem item in template.FindProblems(variableSpace, modules, step))
                {
                    yield return item;
                }
            }
            // Groups included headers by name with the default string comparer, which is ordinal
            // and case-sensitive, so "Accept" and "accept" are not reported as duplicates; each
            // duplicated name is reported once whatever its count.
            IEnumerable<string> enumerable = (from g in (from h in Headers
                                                         where h.Include
                                                         select h).GroupBy((RestCallHeader h) => h.Name)
                                              where g.Count() > 1
                                              select g.Key).Select((string g) => g);
            foreach (string item2 in enumerable)
            {
                yield return WorkflowProblem.Blocker("Duplicated header '" + item2 + "'.", step);
            }
            // An empty name passes, because All is true on no characters.
            IEnumerable<string> enumerable2 = (from h in Headers.Where((RestCallHeader h) => h.Include)
                                               where !IsValidHeaderName(h.Name)
                                               select h.Name).Select((string h) => h);
            foreach (string item3 in enumerable2)
            {
                yield return WorkflowProblem.Blocker("Invalid header name '" + item3 + "'. Allowed characters are a-z, A-Z, 0-9 and minus (-).", step);
            }
            // Each included header's value template is parsed and checked against the same
            // variables and modules as the URL.
            IEnumerable<WorkflowProblem> enumerable3 = from h in Headers.Where((RestCallHeader h) => h.Include).Select((RestCallHeader h) => FlowTextTemplate.Parse(h.ValueTemplate))
                                                       from p in h.FindProblems(variableSpace, modules, step)
                                                       select p;
            foreach (WorkflowProblem item4 in enumerable3)
            {
                yield return item4;
            }
            // Body checks apply only to POST, PATCH and PUT, matching what GetBodyArgument sends.
            if (HasRequestBody(Method))
            {
                // The body variable must resolve to a type that satisfies Text; if its type cannot
                // be obtained, a separate blocker is reported.
                if (BodyType == RestRequestBodyType.JsonFromVariable)
                {
                    if (BodyVariable == null)
                    {
                        yield return WorkflowProblem.Blocker("Missing request body variable", step);
                    }
                    else if (BodyVariable.VariableUsage.ResolveVariable(variableSpace)!.ToType() is Tau tau)
                    {
                        if (!tau.Satisfies(Tau.Text, true))
                        {
                            yield return WorkflowProblem.Blocker("Request body variable is not of type text", step);
                        }
                    }
                    else
                    {
                        yield return WorkflowProblem.Blocker($"Cannot resolve variable {BodyVariable}", step);
                    }
                }
                else if (BodyType == RestRequestBodyType.BinaryFromVariable)
                {
                    // Same checks as the JSON case, but the variable must satisfy Binary.
                    if (BodyVariable == null)
                    {
                        yield return WorkflowProblem.Blocker("Missing request body variable", step);
                    }
                    else if (BodyVariable.VariableUsage.ResolveVariable(variableSpace)!.ToType() is Tau tau2)
                    {
                        if (!tau2.Satisfies(Tau.Binary, true))
                        {
                            yield return WorkflowProblem.Blocker("Request body variable is not of type binary", step);
                        }
                    }
                    else
                    {
                        yield return WorkflowProblem.Blocker($"Cannot resolve variable {BodyVariable}", step);
                    }
                }
                else if (BodyType == RestRequestBodyType.JsonSerialized)
                {
                    // The body expression is type-checked against the step's variables, and each
                    // type error becomes a problem on this step.
                    ExpressionTypeResult expressionTypeResult = GetBodyTypeResult(variableSpace, modules);
                    foreach (WorkflowProblem item5 in expressionTypeResult.Errors.Select((Located<TypeError> e) => e.Item.ToWorkflowProblem(step)))
                    {
                        yield return item5;
                    }
                }
            }
            if (ResponseType == RestResponseType.JSON)
            {
                // Called for its side effect of filling _cachedResultVariableTypeResult; the null
                // fallback keeps the loop empty if that field is not set.
                GetJsonResponseVariable();
                foreach (Located<TypeError> item6 in _cachedResultVariableTypeResult?.Errors ?? Enumerable.Empty<Located<TypeError>>())
                {
                    yield return item6.Item.ToWorkflowProblem(step);
                }
            }
        }

        /// <summary>
        /// Parses ResultTypeExpression as a type, checks it, and caches both the resulting
        /// "contents" variable and the check result until ResultTypeExpression is set again.
        /// </summary>
        private WorkflowVariable GetJsonResponseVariable()
        {
            if (_cachedResultVariable != null)
            {
                return _cachedResultVariable;
            }
            ExpressionTypeResult expressionTypeResult = TypeChecker.Check(ExpressionParser.Instance.ParseType(ResultTypeExpression));
            // The name "contents" matches the field that GetResponseVariable and the generated
            // script use for the response payload.
            _cachedResultVariable = expressionTypeResult.Type.ToVariable("contents");
            _cachedResultVariableTypeResult = expressionTypeResult;
            return _cachedResultVariable;
        }

        private ExpressionTypeResult GetBodyTypeResult(IVariableSpace variableSpace, IEnvironment<IModule<Symbol>> modules)
        {
            // The body is an expression over the step's variables, which change without
            // BodyExpression being set, so it is checked anew on every call.
            ExpressionTypeResult expressionTypeResult = TypeChecker.Check(ExpressionParser.Instance.ParseExpression(BodyExpression), new VariableSpaceEnvironment(variableSpace, modules), modules);
            _cachedBodyExpressionTypeResult = expressionTypeResult;
            return expressionTypeResult;
        }

        /// <summary>
        /// Derives the output by typing the generated script rather than from GetResponseVariable;
        /// the script is built once and kept in _scriptTaskConfig.
        /// </summary>
        public WorkflowVariableCollection GetOutput(ImageItem step, IVariableSpace variableSpace, ElbeRix.Flow.Connector.Designer.IConnectorProvider connectorProvider, IEnvironment<IModule<Symbol>> modules, IReadOnlyDictionary<Guid, Asset> components)
        {
            // This uses IsValidName, while FindProblems uses IsValidVariableName with false; an
            // invalid name yields no output variables instead of an error.
            if (!WorkflowVariable.IsValidName(TargetVariableName))
            {
                return WorkflowVariableCollection.Empty();
            }
            if (_scriptTaskConfig == null)
            {
                _scriptTaskConfig = ToScript();
            }
            return _scriptTaskConfig.GetOutput(step, variableSpace, connectorProvider, modules, components);
        }

        /// <summary>
        /// Shape of the response record: statusCode (number), reasonPhrase (text) and headers, a
        /// sequence of { name, values } records, plus a contents field chosen by ResponseType.
        /// </summary>
        public RecordVariable GetResponseVariable(string targetName)
        {
            List<WorkflowVariable> list = new List<WorkflowVariable>
            {
                SimpleVariable.Number("statusCode"),
                SimpleVariable.Text("reasonPhrase"),
                new SequenceVariable("headers", new RecordVariable("_", new List<WorkflowVariable>
                {
                    SimpleVariable.Text("name"),
                    new SequenceVariable("values", SimpleVariable.Text("_"))
                }))
            };
            // Text and Binary add a plain contents field, JSON adds the variable derived from
            // ResultTypeExpression, and any other response type adds no contents.
            if (ResponseType == RestResponseType.Text)
            {
                list.Add(SimpleVariable.Text("contents"));
            }
            else if (ResponseType == RestResponseType.Binary)
            {
                list.Add(SimpleVariable.Binary("contents"));
            }
            else if (ResponseType == RestResponseType.JSON)
            {
                list.Add(GetJsonResponseVariable());
            }
            return new RecordVariable(targetName, list);
        }

        /// <summary>
        /// Picks the HTTP function name. HEAD and DELETE map to "head" and "delete" whatever the
        /// body and response. Other methods become the lower-case method name plus "Text" or
        /// "Binary", e.g. POST with a BinaryFromVariable body gives "postBinary", and POST with a
        /// JSON body and a Binary response gives "postText".
        /// </summary>
        private static string ChooseFunction(RestMethod method, RestRequestBodyType bodyType, RestResponseType responseType)
        {
            if (method == RestMethod.HEAD)
            {
                return "head";
            }
            if (method == RestMethod.DELETE)
            {
                return "delete";
            }
            string text = "Text";
            bool flag = HasRequestBody(method);
            // For body-carrying methods the suffix follows the request body; for other methods it
            // follows the response type. That is why ToScript may need to convert contents
            // afterwards.
            if ((flag && bodyType == RestRequestBodyType.BinaryFromVariable) || (!flag && responseType == RestResponseType.Binary))
            {
                text = "Binary";
            }
            return method.ToString().ToLower() + text;
        }

        /// <summary>
        /// Accepts ASCII letters only, so accented or other non-Latin letters fail.
        /// </summary>
        public static bool IsLatinLetter(char c)
        {
            if ((c < 'a' || c > 'z') && (c < 'A' || c > 'Z'))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Uses char.IsDigit, which also accepts non-ASCII Unicode decimal digits; valid names
        /// contain no quote characters, so ToScript can write them inside quotes without escaping.
        /// </summary>
        private static bool IsValidHeaderName(string name)
        {
            return name.All((char c) => char.IsDigit(c) || IsLatinLetter(c) || c == '-');
        }

        /// <summary>
        /// Reuses the cached script but copies the three connector fields onto it on every call, so
        /// changes to those fields are picked up even after the script was built.
        /// </summary>
        public ScriptTaskConfiguration GetScript()
        {
            if (_scriptTaskConfig == null)
            {
                _scriptTaskConfig = ToScript();
            }
            _scriptTaskConfig.ConnectorId = ConnectorId;
            _scriptTaskConfig.ConnectorInstanceName = ConnectorInstanceName;
            _scriptTaskConfig.ConnectorTypeName = ConnectorTypeName;
            return _scriptTaskConfig;
        }

        /// <summary>
        /// Builds the script line by line. For a POST with a JsonSerialized body and a Text
        /// response, it yields url and headers lets, "let jsonBody = JSON.Serialize(" with the body
        /// expression and ");", then "let response = HTTP.postText(url, headers, jsonBody);", the
        /// success line and "return response".
        /// </summary>
        public ScriptTaskConfiguration ToScript()
        {
            string text = FlowTextTemplate.Parse(UrlExpression).ToFlowExpression();
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.AppendLine("// Flow Designer generated code");
            if (ResponseType == RestResponseType.JSON)
            {
                // The Response type alias is declared only for JSON, since only the JSON branches
                // below refer to it.
                stringBuilder.AppendLine("type Response = " + ResultTypeExpression + ";");
                stringBuilder.AppendLine("");
            }
            stringBuilder.AppendLine("let url = " + text + ";");
            stringBuilder.AppendLine("let headers = {");
            // Each valid included header becomes a quoted key with the value template's flow
            // expression, followed by a trailing comma.
            foreach (RestCallHeader item in from h in Headers
                                            where h.Include && IsValidHeaderName(h.Name)
                                            select h)
            {
                stringBuilder.Append("   ");
                stringBuilder.Append('"');
                stringBuilder.Append(item.Name);
                stringBuilder.Append('"');
                stringBuilder.Append(": ");
                stringBuilder.Append(FlowTextTemplate.Parse(item.ValueTemplate).ToFlowExpression());
                stringBuilder.AppendLine(",");
            }
            stringBuilder.AppendLine("};");
            // jsonBody is emitted under the same condition under which GetBodyArgument returns ",
            // jsonBody".
            if (HasRequestBody(Method) && BodyType == RestRequestBodyType.JsonSerialized)
            {
                stringBuilder.AppendLine("let jsonBody = JSON.Serialize(");
                stringBuilder.AppendLine(BodyExpression);
                stringBuilder.AppendLine(");");
            }
            string item2 = ChooseFunction(Method, BodyType, ResponseType);
            string bodyArgument = GetBodyArgument(Method, BodyType, BodyVariable, BodyExpression);
            // The body argument already starts with a comma, or is empty for methods without a
            // body, so it attaches directly after "headers".
            stringBuilder.AppendLine(string.Concat("let response = HTTP." + item2 + "(url, headers", bodyArgument, ");"));
            // The range is inclusive: 200 and 204 count as success, while 199 and 301 do not.
            stringBuilder.AppendLine("let success = response.statusCode >= 200 and response.statusCode <= 299;");
            if (FailOnUnsuccessfulResponse)
            {
                stringBuilder.AppendLine("if not success: error \"The request failed with status code \" & response.statusCode & \" \" & response.reasonPhrase;");
            }
            // HEAD and DELETE return the raw response record with no contents conversion or
            // deserialization.
            switch (Method)
            {
                case RestMethod.HEAD:
                case RestMethod.DELETE:
                    stringBuilder.AppendLine("return response;");
                    break;
                default:
                    {
                        string responseExpression = "response";
                        // Conversion is needed when the function's contents kind, which follows
                        // the body for these methods, differs from the wanted response kind.
                        if (HasRequestBody(Method) && RequireConvertOfResponse(BodyType, ResponseType))
                        {
                            if (BodyType == RestRequestBodyType.BinaryFromVariable)
                            {
                                if (FailOnUnsuccessfulResponse)
                                {
                                    // A binary body means the call returned binary contents, which
                                    // are decoded as UTF-8 text for Text or JSON responses;
                                    // without FailOnUnsuccessfulResponse, a failed call gets null
                                    // instead.
                                    stringBuilder.AppendLine("let textResponse = decodeText(response.contents, 'utf-8')");
                                }
                                else
                                {
                                    stringBuilder.AppendLine("let textResponse = case when success then decodeText(response.contents, 'utf-8') else null end;");
                                }
                                if (ResponseType != RestResponseType.JSON)
                                {
                                    responseExpression = "{ contents: textResponse, statusCode: response.statusCode, reasonPhrase: response.reasonPhrase, headers: response.headers }";
                                }
                                else
                                {
                                    // For JSON, textResponse is wrapped so it can be used below with ".contents".
                                    stringBuilder.AppendLine("let textResult = { contents: textResponse };");
                                    responseExpression = "textResult";
                                }
                            }
                            else
                            {
                                // Reached when the body is not binary but the response is Binary:
                                // the text contents are encoded to UTF-8 bytes.
                                if (FailOnUnsuccessfulResponse)
                                {
                                    stringBuilder.AppendLine("let binaryResponse = encodeText(response.contents, 'utf-8')");
                                }
                                else
                                {
                                    stringBuilder.AppendLine("let binaryResponse = case when success then encodeText(response.contents, 'utf-8') else null end;");
                                }
                                if (ResponseType != RestResponseType.JSON)
                                {
                                    responseExpression = "{ contents: binaryResponse, statusCode: response.statusCode, reasonPhrase: response.reasonPhrase, headers: response.headers }";
                                }
                            }
                        }
                        // Text and Binary return either the raw response or the rebuilt record
                        // with converted contents.
                        if (ResponseType == RestResponseType.Text || ResponseType == RestResponseType.Binary)
                        {
                            stringBuilder.AppendLine("return " + responseExpression);
                        }
                        else if (FailOnUnsuccessfulResponse)
                        {
                            // With FailOnUnsuccessfulResponse set, a failed call has already
                            // raised an error, so the contents are deserialized directly.
                            stringBuilder.AppendLine("return { contents: JSON.deserialize<Response>(" + responseExpression + ".contents),  statusCode: response.statusCode, reasonPhrase: response.reasonPhrase, headers: response.headers }");
                        }
                        else
                        {
                            // Without FailOnUnsuccessfulResponse, contents are deserialized only
                            // on success; on failure, contents is null, while status, reason and
                            // headers are still returned.
                            stringBuilder.AppendLine("let data = case when success then JSON.deserialize<Response>(" + responseExpression + ".contents) else null end;");
                            stringBuilder.AppendLine("return { contents: data, statusCode: response.statusCode, reasonPhrase: response.reasonPhrase, headers: response.headers }");
                        }
                        break;
                    }
            }
            // Only ConnectorId is copied here; GetScript also sets the connector instance and type
            // names.
            return new ScriptTaskConfiguration
            {
                TargetVariableName = TargetVariableName,
                Script = stringBuilder.ToString(),
                ConnectorId = ConnectorId
            };
        }

        /// <summary>
        /// Only POST, PATCH and PUT send a request body; all other methods are treated as body-less
        /// throughout this class.
        /// </summary>
        private static bool HasRequestBody(RestMethod method)
        {
            return method switch
            {
                RestMethod.POST => true,
                RestMethod.PATCH => true,
                RestMethod.PUT => true,
                _ => false,
            };
        }

        /// <summary>
        /// True when exactly one of the two is binary: a binary body with a Text or JSON response,
        /// or a non-binary body with a Binary response. A binary body with a Binary response gives
        /// false, and so does a text body with a Text response.
        /// </summary>
        private static bool RequireConvertOfResponse(RestRequestBodyType bodyType, RestResponseType responseType)
        {
            if (bodyType != RestRequestBodyType.BinaryFromVariable || responseType == RestResponseType.Binary)
            {
                if (bodyType != RestRequestBodyType.BinaryFromVariable)
                {
                    return responseType == RestResponseType.Binary;
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the text that follows "headers" in the HTTP call: nothing for body-less methods,
        /// the variable usage for from-variable bodies, and otherwise the jsonBody let emitted by
        /// ToScript.
        /// </summary>
        private static string GetBodyArgument(RestMethod method, RestRequestBodyType bodyType, DesignerVariableUsage? bodyVariable, string bodyExpression)
        {
            if (!HasRequestBody(method))
            {
                return "";
            }
            if (bodyType == RestRequestBodyType.JsonFromVariable || bodyType == RestRequestBodyType.BinaryFromVariable)
            {
                return $", {bodyVariable?.VariableUsage}";
            }
            return ", jsonBody";
        }
    }
    /// <summary>
    /// One request header; its Name must pass IsValidHeaderName, and its ValueTemplate is a text
    /// template that may refer to variables.
    /// </summary>
    [Serializable]
    public class RestCallHeader
    {
        /// <summary>
        /// Gates both validation and script output; excluded headers are never checked.
        /// </summary>
        public bool Include { get; set; }

        public string Name { get; set; }

        public string ValueTemplate { get; set; }
    }
}
