/*
 * Describes one resource movement from a source building to a target, either direct or carried by
 * a train with path indices. Instances are recycled through a static pool. Get takes the first
 * pooled object or allocates a new one and fills it through Setup, and Store clears the object and
 * appends it to the pool. The id is a hash of type, endpoints and train, and GetHashCode returns
 * it.
 */
using System.Collections.Generic;
using meldenex.data;
using meldenex.industry.transport;

namespace meldenex.industry.transfer {
    public class MaterialTransfer {
        public int id;
        public ResourceType type;
        public Building source;
        public Building target;

        /// <summary>
        /// The first Setup sets this to true and the train Setup sets it to false.
        /// </summary>
        public bool direct;
        public bool enabled;

        public Train train;

        public int sourcePath;
        public int targetPath;

        /// <summary>
        /// Shared by all instances; Get removes from the front and Store appends at the back.
        /// </summary>
        private static List<MaterialTransfer> _pool = new List<MaterialTransfer>();

        public MaterialTransfer() { }

        public void Setup(ResourceType type, Building source, Building target) {
            this.type = type;
            this.source = source;
            this.target = target;

            direct = true;
            enabled = true;

            id = CalculateHash(type, source, target, true);
        }

        public void Setup(ResourceType type, Building source, Building target, Train train) {
            this.type = type;
            this.source = source;
            this.target = target;

            direct = false;
            this.train = train;

            enabled = true;

            id = CalculateHash(type, source, target, false, train);
        }

        public void SetupPath(int sourcePath, int targetPath) {
            this.sourcePath = sourcePath;
            this.targetPath = targetPath;
        }

        /// <summary>
        /// An id of -1 marks a cleared object. direct, enabled and both paths keep their old values
        /// until the next Setup.
        /// </summary>
        public void Clear() {
            type = ResourceType.NULL;
            source = null;
            target = null;
            train = null;
            id = -1;
        }

        public static MaterialTransfer Get(ResourceType type, Building source, Building target) {
            MaterialTransfer request = GetPooled();
            request.Setup(type, source, target);
            return request;
        }

        public static MaterialTransfer Get(ResourceType type, Building source, Building target, Train train) {
            MaterialTransfer request = GetPooled();
            request.Setup(type, source, target, train);
            return request;
        }

        private static MaterialTransfer GetPooled() {
            MaterialTransfer request;

            if (_pool.Count > 0) {
                request = _pool[0];
                _pool.RemoveAt(0);
            }
            else {
                request = new MaterialTransfer();
            }

            return request;
        }

        public static void Store(MaterialTransfer request) {
            request.Clear();
            _pool.Add(request);
        }

        /// <summary>
        /// Only GetHashCode is overridden, so Equals still compares references.
        /// </summary>
        public override int GetHashCode() {
            return id;
        }

        /// <summary>
        /// By C# precedence the whole sum is computed first and ^ applies to the result. For
        /// example, source 2, target 3, direct and type 4 give 1000000 - 20000 + 1500 - 1 = 981499,
        /// then 981499 ^ 4 = 981503. train is read only when direct is false.
        /// </summary>
        public static int CalculateHash(ResourceType type, Building source, Building target, bool direct, Train train = null) {
            return 1000000 - source.id * 10000 + target.id * 500 + (direct ? -1 : train.id) ^ (int)type;
        }
    }
}
